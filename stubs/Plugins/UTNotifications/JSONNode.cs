// Stand-in for the UTNotifications plugin's JSON nodes, written from what src/UTNotifications/JSON.cs calls:
// the node members JSONClass overrides and calls, arrays, values, the lazy node of a missing key and a JSON parser.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UTNotifications
{
    public abstract class JSONNode
    {
        public virtual JSONNode this[string key] { get { return null; } set { } }
        public virtual JSONNode this[int index] { get { return null; } set { } }
        public virtual int Count { get { return 0; } }
        public virtual string Value { get { return ""; } }
        public virtual IEnumerable<JSONNode> Childs { get { yield break; } }

        public virtual void Add(string key, JSONNode item) { }
        public void Add(JSONNode item) { Add("", item); }
        public virtual JSONNode Remove(string key) { return null; }
        public virtual JSONNode Remove(int index) { return null; }
        public virtual JSONNode Remove(JSONNode node) { return node; }
        public virtual string ToString(string prefix) { return ToString(); }
        public virtual void Serialize(BinaryWriter writer) { }

        public static string Escape(string text)
        {
            var result = new StringBuilder();
            foreach (char c in text)
            {
                switch (c)
                {
                    case '"': result.Append("\\\""); break;
                    case '\\': result.Append("\\\\"); break;
                    case '\n': result.Append("\\n"); break;
                    case '\r': result.Append("\\r"); break;
                    case '\t': result.Append("\\t"); break;
                    case '\b': result.Append("\\b"); break;
                    case '\f': result.Append("\\f"); break;
                    default:
                        if (c < ' ')
                            result.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            result.Append(c);
                        break;
                }
            }
            return result.ToString();
        }

        /// <summary>JSONClass lives with the game's code (src/UTNotifications/JSON.cs), so it is made by name.</summary>
        internal static JSONNode NewObject()
        {
            return (JSONNode)Activator.CreateInstance(Type.GetType("UTNotifications.JSONClass, EvnoVia", true));
        }

        /// <summary>Reads one JSON value (object, array, string, number, true, false or null); throws FormatException on bad text.</summary>
        public static JSONNode Parse(string json)
        {
            int i = 0;
            JSONNode node = ParseValue(json, ref i);
            SkipSpace(json, ref i);
            if (i != json.Length)
                throw new FormatException("JSON: unexpected text at " + i);
            return node;
        }

        static void SkipSpace(string s, ref int i)
        {
            while (i < s.Length && char.IsWhiteSpace(s[i]))
                i++;
        }

        static void Expect(string s, ref int i, char c)
        {
            SkipSpace(s, ref i);
            if (i >= s.Length || s[i] != c)
                throw new FormatException("JSON: '" + c + "' expected at " + i);
            i++;
        }

        static JSONNode ParseValue(string s, ref int i)
        {
            SkipSpace(s, ref i);
            if (i >= s.Length)
                throw new FormatException("JSON: value expected at " + i);
            char c = s[i];
            if (c == '{' || c == '[')
            {
                char close = c == '{' ? '}' : ']';
                JSONNode container = c == '{' ? NewObject() : new JSONArray();
                i++;
                SkipSpace(s, ref i);
                if (i < s.Length && s[i] == close)
                {
                    i++;
                    return container;
                }
                while (true)
                {
                    if (c == '{')
                    {
                        SkipSpace(s, ref i);
                        string key = ParseString(s, ref i);
                        Expect(s, ref i, ':');
                        container[key] = ParseValue(s, ref i);
                    }
                    else
                        container.Add(ParseValue(s, ref i));
                    SkipSpace(s, ref i);
                    if (i < s.Length && s[i] == ',')
                        i++;
                    else
                    {
                        Expect(s, ref i, close);
                        return container;
                    }
                }
            }
            if (c == '"')
                return new JSONData(ParseString(s, ref i));
            int start = i;
            while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '-' || s[i] == '+' || s[i] == '.'))
                i++;
            string token = s.Substring(start, i - start);
            if (token == "true" || token == "false" || token == "null")
                return new JSONData(token, false);
            double number;
            if (!double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                throw new FormatException("JSON: bad value '" + token + "' at " + start);
            return new JSONData(token, false);
        }

        static string ParseString(string s, ref int i)
        {
            Expect(s, ref i, '"');
            var result = new StringBuilder();
            while (true)
            {
                if (i >= s.Length)
                    throw new FormatException("JSON: unterminated string");
                char c = s[i++];
                if (c == '"')
                    return result.ToString();
                if (c != '\\')
                {
                    result.Append(c);
                    continue;
                }
                if (i >= s.Length)
                    throw new FormatException("JSON: unterminated string");
                c = s[i++];
                switch (c)
                {
                    case 'n': result.Append('\n'); break;
                    case 'r': result.Append('\r'); break;
                    case 't': result.Append('\t'); break;
                    case 'b': result.Append('\b'); break;
                    case 'f': result.Append('\f'); break;
                    case 'u':
                        if (i + 4 > s.Length)
                            throw new FormatException("JSON: bad \\u escape at " + i);
                        result.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber));
                        i += 4;
                        break;
                    default: result.Append(c); break;
                }
            }
        }
    }

    public class JSONArray : JSONNode
    {
        private List<JSONNode> m_List = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            // An index out of range gives null here, where the plugin's array gives a lazy node.
            // With no set accessor here, assigning by index falls to the base setter and does
            // nothing, while the plugin's array replaces the item or appends it.
            get { return index < 0 || index >= m_List.Count ? null : m_List[index]; }
        }

        /// <summary>
        /// Childs and Remove(int) are not overridden here, so an array lists no children and
        /// removes nothing by index, unlike the plugin's array.
        /// </summary>
        public override int Count { get { return m_List.Count; } }

        /// <summary>The key is ignored: items are appended.</summary>
        public override void Add(string key, JSONNode item)
        {
            m_List.Add(item);
        }

        public override JSONNode Remove(JSONNode node)
        {
            m_List.Remove(node);
            return node;
        }

        public override string ToString()
        {
            return "[" + string.Join(", ", m_List) + "]";
        }

        public override string ToString(string prefix)
        {
            var items = new List<string>();
            foreach (JSONNode item in m_List)
                items.Add("\n" + prefix + "   " + item.ToString(prefix + "   "));
            return "[ " + string.Join(", ", items) + "\n" + prefix + "]";
        }

        /// <summary>Tag 1 (JSONBinaryTag.Array), the item count, then each item.</summary>
        public override void Serialize(BinaryWriter writer)
        {
            writer.Write((byte)1);
            writer.Write(m_List.Count);
            foreach (JSONNode item in m_List)
                item.Serialize(writer);
        }
    }

    /// <summary>A string, or the bare text of a number, true, false or null.</summary>
    public class JSONData : JSONNode
    {
        private string m_Data;
        private bool m_Quoted;

        public JSONData(string value) : this(value, true) { }

        internal JSONData(string text, bool quoted)
        {
            m_Data = text;
            m_Quoted = quoted;
        }

        public override string Value
        {
            get { return m_Data; }
        }

        public override string ToString()
        {
            // Numbers, true, false and null are written bare here; the plugin's value node always
            // writes its text in quotes.
            return m_Quoted ? "\"" + Escape(m_Data) + "\"" : m_Data;
        }

        /// <summary>Tag 3 (JSONBinaryTag.Value) and the text.</summary>
        public override void Serialize(BinaryWriter writer)
        {
            // This stub always writes tag 3 and the text. The plugin's value node writes an int,
            // float, double or bool tag when the text reads back the same as that type.
            writer.Write((byte)3);
            writer.Write(m_Data);
        }
    }

    /// <summary>What a missing key reads as: writing through it adds the key (as an object, array or value) to its parent.</summary>
    public class JSONLazyCreator : JSONNode
    {
        private JSONNode m_Parent;
        private string m_Key;
        private JSONNode m_Node;

        public JSONLazyCreator(JSONNode parent, string key)
        {
            m_Parent = parent;
            m_Key = key;
        }

        JSONNode Make(JSONNode node)
        {
            if (m_Node == null)
                m_Parent[m_Key] = m_Node = node;
            return m_Node;
        }

        public override JSONNode this[string key]
        {
            get { return new JSONLazyCreator(this, key); }
            set { Make(NewObject())[key] = value; }
        }

        public override void Add(string key, JSONNode item)
        {
            Make(new JSONArray()).Add(key, item);
        }

        /// <summary>
        /// A lazy node reads as the text null here. With no equality operator in this stub, it
        /// never compares equal to null, whereas the plugin's node for a missing key compares equal
        /// to null.
        /// </summary>
        public override string ToString()
        {
            return "null";
        }
    }
}
