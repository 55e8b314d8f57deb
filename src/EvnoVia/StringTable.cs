using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace EvnoVia
{
    /// <summary>
    /// Translations of the story's master texts, one cell per supported culture.
    /// </summary>
    public class StringTable
    {
        /// <summary>
        /// The language columns in order; column 0 holds the master text.
        /// </summary>
        public readonly List<CultureInfo> SupportedCultures = new List<CultureInfo>();

        /// <summary>
        /// Master text to its cells, one per supported culture in column order.
        /// </summary>
        public readonly Dictionary<string, List<string>> Text = new Dictionary<string, List<string>>();

        public CultureInfo ActiveCulture { get; set; }

        /// <summary>
        /// The text in the active culture, else in a culture of the same language; the master
        /// text where the cell is empty or the text is not in the table.
        /// </summary>
        public string this[string masterText]
        {
            get
            {
                List<string> cells;
                if (ActiveCulture != null && Text.TryGetValue(masterText, out cells))
                {
                    int column = SupportedCultures.IndexOf(ActiveCulture);
                    if (column == -1)
                    {
                        column = SupportedCultures.FindIndex(c => c.TwoLetterISOLanguageName == ActiveCulture.TwoLetterISOLanguageName);
                    }

                    if (column != -1 && column < cells.Count && !string.IsNullOrEmpty(cells[column]))
                    {
                        return cells[column];
                    }
                }

                return masterText;
            }
        }

        /// <summary>
        /// The neutral culture whose English name is the system language's name, e.g. "fr" for
        /// French; null where there is none, e.g. for Unknown.
        /// </summary>
        public static CultureInfo GetSystemCulture()
        {
            string language = Application.systemLanguage.ToString();
            return CultureInfo.GetCultures(CultureTypes.NeutralCultures).FirstOrDefault(c => c.EnglishName == language);
        }
    }
}
