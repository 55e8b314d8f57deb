/*
 * Splits comma-separated text into rows of string fields in one pass over its characters. A
 * StringBuilder gathers the current field, and a quoted flag decides whether commas and line
 * breaks are literal. Each separator moves the field into the current row, and each line break
 * moves the row into the result. Text after the last separator is flushed at the end.
 */
using System.Collections.Generic;
using System.Text;

namespace EvnoVia
{
    /// <summary>
    /// Reads comma-separated text into rows of fields.
    /// </summary>
    public static class Csv
    {
        /// <summary>
        /// A quoted field may hold commas, doubled quotes and line breaks. Rows end at CRLF or LF;
        /// a final line break makes no empty row.
        /// </summary>
        public static List<List<string>> Parse(string text)
        {
            List<List<string>> rows = new List<List<string>>();
            List<string> row = new List<string>();
            StringBuilder field = new StringBuilder();
            // Inside quotes, commas and line breaks are kept. An unclosed quote takes the rest of
            // the text into one field.
            bool quoted = false;

            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c != '"')
                    {
                        field.Append(c);
                    }
                    else if (i + 1 < text.Length && text[i + 1] == '"')
                    {
                        // A doubled quote yields one: "a""b" reads a"b.
                        field.Append(text[++i]);
                    }
                    else
                    {
                        // Characters after the closing quote still join the field, so "a"b reads
                        // ab.
                        quoted = false;
                    }
                }
                else if (c == '"')
                {
                    quoted = true;
                }
                else if (c == ',' || c == '\n' || c == '\r')
                {
                    row.Add(field.ToString());
                    field.Clear();
                    // A lone CR ends a row just as LF does.
                    if (c != ',')
                    {
                        if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                        {
                            // The LF of a CRLF is skipped, so it doesn't end a second, empty row.
                            i++;
                        }

                        rows.Add(row);
                        row = new List<string>();
                    }
                }
                else
                {
                    field.Append(c);
                }
            }

            // This flushes a last line that has no line break. After a final break both field and
            // row are empty, so no row is added. Empty text gives no rows, while "a," gives the
            // row a and an empty field.
            if (field.Length > 0 || row.Count > 0)
            {
                row.Add(field.ToString());
                rows.Add(row);
            }

            return rows;
        }
    }
}
