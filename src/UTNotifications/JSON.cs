/*
 * Implements the object node of a small JSON tree. JSONClass keeps its members in a dictionary and
 * supports access by key or by position, removal, compact and indented text output, and a binary
 * form. The static JSON class forwards parsing to JSONNode.Parse.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

namespace UTNotifications
{
    // / <summary>
    // / Main JSON class.
    // / </summary>
    public class JSONClass : JSONNode, System.Collections.IEnumerable
    {
        private Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();

        public override JSONNode this [string key]
        {
            get
            {
                // Reading a missing key returns a JSONLazyCreator bound to this node and key
                // instead of null. The read itself adds nothing to the dictionary.
                if(m_Dict.ContainsKey(key))
                    return m_Dict[key];
                else
                    return new JSONLazyCreator(this, key);
            }
            set
            {
                if(m_Dict.ContainsKey(key))
                    m_Dict[key] = value;
                else
                    m_Dict.Add(key, value);
            }
        }

        public override JSONNode this [int index]
        {
            get
            {
                // Out-of-range indexes return null instead of throwing, and the setter below
                // ignores them.
                if (index < 0 || index >= m_Dict.Count)
                    return null;

                // ElementAt walks the dictionary's enumeration on each call, so position access
                // takes time proportional to the index and follows the dictionary's enumeration
                // order.
                return m_Dict.ElementAt (index).Value;
            }
            set
            {
                if (index < 0 || index >= m_Dict.Count)
                    return;
                string key = m_Dict.ElementAt (index).Key;
                m_Dict [key] = value;
            }
        }

        public override int Count
        {
            get
            {
                return m_Dict.Count;
            }
        }

        public override void Add (string key, JSONNode item)
        {
            // A null or empty key is replaced by a new GUID string, so the item is stored instead
            // of being rejected.
            if (!string.IsNullOrEmpty (key))
            {
                if (m_Dict.ContainsKey (key))
                    m_Dict [key] = item;
                else
                    m_Dict.Add (key, item);
            }
            else
                m_Dict.Add (Guid.NewGuid ().ToString (), item);
        }

        public override JSONNode Remove (string key)
        {
            if (!m_Dict.ContainsKey (key))
                return null;

            JSONNode tmp = m_Dict [key];
            m_Dict.Remove (key);

            return tmp;
        }

        public override JSONNode Remove (int index)
        {
            if (index < 0 || index >= m_Dict.Count)
                return null;

            var item = m_Dict.ElementAt (index);
            m_Dict.Remove (item.Key);

            return item.Value;
        }

        public override JSONNode Remove (JSONNode node)
        {
            try
            {
                // The match uses ==. First throws when no member matches, and the catch turns that
                // into a null result.
                var item = m_Dict.Where (k => k.Value == node).First ();

                m_Dict.Remove (item.Key);

                return node;
            }
            catch
            {
                return null;
            }
        }

        public override IEnumerable<JSONNode> Childs
        { 
            get { 
                foreach (KeyValuePair<string,JSONNode> N in m_Dict) 
                    yield return N.Value;
            } 
        }

        public System.Collections.IEnumerator GetEnumerator ()
        { 
            foreach (KeyValuePair<string, JSONNode> N in m_Dict)
                yield return N;
        }

        public override string ToString ()
        {
            string result = "{";

            foreach (var item in m_Dict)
            {
                // The text starts as "{" with length 1, so the check is false only before the
                // first member, and a separator is added before each later member.
                if (result.Length > 2)
                    result += ", ";

                result += "\"" + Escape (item.Key) + "\":" + item.Value.ToString ();
            }

            result += "}";

            return result;
        }

        public override string ToString (string prefix)
        {
            string result = "{ ";

            foreach (var item in m_Dict)
            {
                // The separator rule is the same here, with a starting length of 2 for "{ ".
                if (result.Length > 3)
                    result += ", ";

                // Each member goes on its own line, indented three spaces past prefix, and nested
                // values receive a prefix that is three spaces longer.
                result += "\n" +  prefix + "   ";
                result += "\"" + Escape (item.Key) + "\" : " + item.Value.ToString (prefix + "   ");
            }

            result += "\n" + prefix + "}";

            return result;
        }

        public override void Serialize (System.IO.BinaryWriter writer)
        {
            writer.Write ((byte) JSONBinaryTag.Class);
            // The member count is written before the pairs so a reader knows how many pairs
            // follow. BinaryWriter writes each key with a length prefix, followed by the value's
            // own serialized form.
            writer.Write (m_Dict.Count);

            foreach (string key in m_Dict.Keys)
            {
                writer.Write (key);
                m_Dict [key].Serialize (writer);
            }
        }
    }

    /// <summary>
    /// Static JSON class
    /// </summary>
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            return JSONNode.Parse(aJSON);
        }
    }
}
