// Stands in for the SimpleJSON library: a small JSON tree (objects, arrays, values) with a parser and JSON output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SimpleJSON
{
    public enum JSONNodeType
    {
        Array,
        Object,
        String,
        Number,
        NullValue,
        Boolean,
        None,
    }

    /// <summary>
    /// A node of a JSON tree. Reading a missing key or index gives a stand-in node that equals null,
    /// has an empty Value and ToString, reads as 0 or false, and gives an empty array from AsArray;
    /// assigning through it adds the entry to its parent.
    /// </summary>
    public abstract class JSONNode : IEnumerable<JSONNode>
    {
        public abstract JSONNodeType Tag { get; }

        public virtual JSONNode this[string key]
        {
            get { return new JSONLazyCreator(this, key); }
            set { }
        }

        public virtual JSONNode this[int index]
        {
            get { return new JSONLazyCreator(this, null); }
            set { }
        }

        public virtual int Count { get { return 0; } }

        public virtual string Value
        {
            get { return string.Empty; }
            set { }
        }

        /// <summary>The child nodes: an array's items, an object's values.</summary>
        public virtual IEnumerable<JSONNode> Children { get { return Enumerable.Empty<JSONNode>(); } }

        public virtual void Add(string key, JSONNode item) { }

        public virtual void Add(JSONNode item) { Add(null, item); }

        public virtual int AsInt
        {
            get
            {
                // Clamps to the int range and gives 0 for NaN or infinity, so "1e20" reads as
                // int.MaxValue. SimpleJSON casts the double straight to int, and C# leaves that
                // result unspecified out of range.
                double number = AsDouble;
                if (double.IsNaN(number) || double.IsInfinity(number)) { return 0; }
                if (number >= int.MaxValue) { return int.MaxValue; }
                if (number <= int.MinValue) { return int.MinValue; }
                return (int)number;
            }
        }

        public virtual float AsFloat { get { return (float)AsDouble; } }

        public virtual double AsDouble
        {
            get
            {
                double number;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? number : 0.0;
            }
        }

        public virtual bool AsBool
        {
            get
            {
                bool flag;
                if (bool.TryParse(Value, out flag)) { return flag; }
                return !string.IsNullOrEmpty(Value);
            }
        }

        /// <summary>This node if it is an array, otherwise a new empty array.</summary>
        public virtual JSONArray AsArray { get { return new JSONArray(); } }

        /// <summary>This node if it is an object, otherwise a new empty object.</summary>
        public virtual JSONObject AsObject { get { return new JSONClass(); } }

        public IEnumerator<JSONNode> GetEnumerator() { return Children.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        /// <summary>The node as compact JSON text.</summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            WriteTo(builder);
            return builder.ToString();
        }

        internal abstract void WriteTo(StringBuilder builder);

        internal virtual bool IsNullLike { get { return false; } }

        public static implicit operator string(JSONNode node)
        {
            return node == null ? null : node.Value;
        }

        public static implicit operator JSONNode(string value)
        {
            return value == null ? (JSONNode)new JSONData() : new JSONData(value);
        }

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b)) { return true; }
            bool aNull = ReferenceEquals(a, null) || a.IsNullLike;
            JSONNode bNode = b as JSONNode;
            bool bNull = ReferenceEquals(b, null) || (bNode != null && bNode.IsNullLike);
            if (aNull || bNull) { return aNull && bNull; }
            return a.Equals(b);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            // Reference equality only, so a string node holding abc is not == "abc" here.
            // SimpleJSON's string nodes compare equal to a matching string.
            return ReferenceEquals(this, obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>Parses JSON text; null for empty text; a FormatException for malformed text.</summary>
        public static JSONNode Parse(string json)
        {
            return JSONParser.Parse(json);
        }

        internal static void WriteString(StringBuilder builder, string text)
        {
            builder.Append('"');
            foreach (char c in text)
            {
                switch (c)
                {
                    case '"': builder.Append("\\\""); break;
                    case '\\': builder.Append("\\\\"); break;
                    case '\n': builder.Append("\\n"); break;
                    case '\r': builder.Append("\\r"); break;
                    case '\t': builder.Append("\\t"); break;
                    case '\b': builder.Append("\\b"); break;
                    case '\f': builder.Append("\\f"); break;
                    default:
                        if (c < ' ')
                        {
                            builder.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            builder.Append(c);
                        }
                        break;
                }
            }
            builder.Append('"');
        }
    }

    public static class JSON
    {
        public static JSONNode Parse(string json)
        {
            return JSONParser.Parse(json);
        }
    }

    /// <summary>A JSON array.</summary>
    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> m_items = new List<JSONNode>();

        public override JSONNodeType Tag { get { return JSONNodeType.Array; } }

        public override JSONNode this[int index]
        {
            get
            {
                if (index < 0 || index >= m_items.Count) { return new JSONLazyCreator(this, null); }
                return m_items[index];
            }
            set
            {
                value = value ?? new JSONData();
                if (index < 0 || index >= m_items.Count) { m_items.Add(value); }
                else { m_items[index] = value; }
            }
        }

        public override JSONNode this[string key]
        {
            get { return new JSONLazyCreator(this, null); }
            set { m_items.Add(value ?? new JSONData()); }
        }

        public override int Count { get { return m_items.Count; } }

        public override IEnumerable<JSONNode> Children { get { return m_items.ToList(); } }

        public override void Add(string key, JSONNode item)
        {
            m_items.Add(item ?? new JSONData());
        }

        public override JSONArray AsArray { get { return this; } }

        internal override void WriteTo(StringBuilder builder)
        {
            builder.Append('[');
            for (int i = 0; i < m_items.Count; i++)
            {
                if (i > 0) { builder.Append(','); }
                m_items[i].WriteTo(builder);
            }
            builder.Append(']');
        }
    }

    /// <summary>A JSON object; keys keep their order of insertion.</summary>
    public class JSONObject : JSONNode
    {
        private readonly List<KeyValuePair<string, JSONNode>> m_entries = new List<KeyValuePair<string, JSONNode>>();

        public override JSONNodeType Tag { get { return JSONNodeType.Object; } }

        public override JSONNode this[string key]
        {
            get
            {
                int index = IndexOf(key);
                if (index < 0) { return new JSONLazyCreator(this, key); }
                return m_entries[index].Value;
            }
            set
            {
                Add(key, value);
            }
        }

        public override JSONNode this[int index]
        {
            get
            {
                if (index < 0 || index >= m_entries.Count) { return new JSONLazyCreator(this, null); }
                return m_entries[index].Value;
            }
            set
            {
                if (index < 0 || index >= m_entries.Count) { return; }
                m_entries[index] = new KeyValuePair<string, JSONNode>(m_entries[index].Key, value ?? new JSONData());
            }
        }

        public override int Count { get { return m_entries.Count; } }

        public IEnumerable<string> Keys { get { return m_entries.Select(e => e.Key).ToList(); } }

        public override IEnumerable<JSONNode> Children { get { return m_entries.Select(e => e.Value).ToList(); } }

        /// <summary>Sets the key's value (replacing an earlier one); a null key adds under a new unique key.</summary>
        public override void Add(string key, JSONNode item)
        {
            item = item ?? new JSONData();
            if (key == null)
            {
                key = Guid.NewGuid().ToString();
            }
            int index = IndexOf(key);
            if (index < 0) { m_entries.Add(new KeyValuePair<string, JSONNode>(key, item)); }
            else { m_entries[index] = new KeyValuePair<string, JSONNode>(key, item); }
        }

        public override JSONObject AsObject { get { return this; } }

        private int IndexOf(string key)
        {
            for (int i = 0; i < m_entries.Count; i++)
            {
                if (m_entries[i].Key == key) { return i; }
            }
            return -1;
        }

        internal override void WriteTo(StringBuilder builder)
        {
            builder.Append('{');
            for (int i = 0; i < m_entries.Count; i++)
            {
                if (i > 0) { builder.Append(','); }
                WriteString(builder, m_entries[i].Key);
                builder.Append(':');
                m_entries[i].Value.WriteTo(builder);
            }
            builder.Append('}');
        }
    }

    /// <summary>The library's older name for a JSON object; the parser makes objects of this type.</summary>
    public class JSONClass : JSONObject
    {
    }

    /// <summary>A JSON string, number, boolean or null.</summary>
    public class JSONData : JSONNode
    {
        private JSONNodeType m_tag;
        private string m_value;

        /// <summary>A JSON null.</summary>
        public JSONData()
        {
            m_tag = JSONNodeType.NullValue;
            m_value = "null";
        }

        public JSONData(string value)
        {
            m_tag = JSONNodeType.String;
            m_value = value ?? string.Empty;
        }

        public JSONData(double value)
        {
            m_tag = JSONNodeType.Number;
            m_value = value.ToString("R", CultureInfo.InvariantCulture);
        }

        public JSONData(int value)
        {
            m_tag = JSONNodeType.Number;
            m_value = value.ToString(CultureInfo.InvariantCulture);
        }

        public JSONData(bool value)
        {
            m_tag = JSONNodeType.Boolean;
            m_value = value ? "true" : "false";
        }

        private JSONData(JSONNodeType tag, string value)
        {
            m_tag = tag;
            m_value = value;
        }

        /// <summary>A number kept as its JSON text, so long integers stay exact.</summary>
        internal static JSONData Number(string text)
        {
            return new JSONData(JSONNodeType.Number, text);
        }

        public override JSONNodeType Tag { get { return m_tag; } }

        public override string Value
        {
            get { return m_value; }
            set
            {
                m_tag = JSONNodeType.String;
                m_value = value ?? string.Empty;
            }
        }

        public override bool AsBool
        {
            get
            {
                if (m_tag == JSONNodeType.Number) { return AsDouble != 0.0; }
                if (m_tag == JSONNodeType.NullValue) { return false; }
                return base.AsBool;
            }
        }

        internal override bool IsNullLike { get { return m_tag == JSONNodeType.NullValue; } }

        internal override void WriteTo(StringBuilder builder)
        {
            if (m_tag == JSONNodeType.String) { WriteString(builder, m_value); }
            else { builder.Append(m_value); }
        }
    }

    /// <summary>What a missing key or index reads as; assigning through it adds the entry to its parent.</summary>
    internal sealed class JSONLazyCreator : JSONNode
    {
        private readonly JSONNode m_parent;
        private readonly string m_key;

        public JSONLazyCreator(JSONNode parent, string key)
        {
            m_parent = parent;
            m_key = key;
        }

        public override JSONNodeType Tag { get { return JSONNodeType.None; } }

        internal override bool IsNullLike { get { return true; } }

        public override JSONNode this[string key]
        {
            get { return new JSONLazyCreator(this, key); }
            set
            {
                JSONClass created = new JSONClass();
                created.Add(key, value);
                Attach(created);
            }
        }

        public override JSONNode this[int index]
        {
            get { return new JSONLazyCreator(this, null); }
            set
            {
                JSONArray created = new JSONArray();
                created.Add(value);
                Attach(created);
            }
        }

        public override void Add(string key, JSONNode item)
        {
            if (key == null)
            {
                JSONArray array = new JSONArray();
                array.Add(item);
                Attach(array);
            }
            else
            {
                JSONClass created = new JSONClass();
                created.Add(key, item);
                Attach(created);
            }
        }

        private void Attach(JSONNode node)
        {
            if (m_parent is JSONArray || m_key == null)
            {
                m_parent.Add(node);
            }
            else
            {
                m_parent.Add(m_key, node);
            }
        }

        internal override void WriteTo(StringBuilder builder)
        {
        }
    }

    internal sealed class JSONParser
    {
        private readonly string m_text;
        private int m_pos;

        private JSONParser(string text)
        {
            m_text = text;
        }

        public static JSONNode Parse(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) { return null; }
            JSONParser parser = new JSONParser(json);
            JSONNode node = parser.ReadValue();
            parser.SkipWhitespace();
            if (parser.m_pos < json.Length) { throw parser.Error("unexpected text after the value"); }
            return node;
        }

        private FormatException Error(string what)
        {
            return new FormatException("JSON Parse: " + what + " at position " + m_pos);
        }

        private void SkipWhitespace()
        {
            while (m_pos < m_text.Length && char.IsWhiteSpace(m_text[m_pos])) { m_pos++; }
        }

        private char Peek()
        {
            SkipWhitespace();
            if (m_pos >= m_text.Length) { throw Error("unexpected end"); }
            return m_text[m_pos];
        }

        private void Expect(char c)
        {
            if (Peek() != c) { throw Error("expected '" + c + "'"); }
            m_pos++;
        }

        private JSONNode ReadValue()
        {
            char c = Peek();
            switch (c)
            {
                case '{': return ReadObject();
                case '[': return ReadArray();
                case '"': return new JSONData(ReadString());
            }
            if (c == '-' || char.IsDigit(c)) { return ReadNumber(); }
            if (ReadWord("true")) { return new JSONData(true); }
            if (ReadWord("false")) { return new JSONData(false); }
            if (ReadWord("null")) { return new JSONData(); }
            throw Error("unexpected '" + c + "'");
        }

        private bool ReadWord(string word)
        {
            if (string.CompareOrdinal(m_text, m_pos, word, 0, word.Length) != 0) { return false; }
            m_pos += word.Length;
            return true;
        }

        private JSONNode ReadObject()
        {
            JSONClass node = new JSONClass();
            Expect('{');
            if (Peek() == '}')
            {
                m_pos++;
                return node;
            }
            while (true)
            {
                if (Peek() != '"') { throw Error("expected a key"); }
                string key = ReadString();
                Expect(':');
                node.Add(key, ReadValue());
                char c = Peek();
                m_pos++;
                if (c == '}') { return node; }
                if (c != ',') { throw Error("expected ',' or '}'"); }
            }
        }

        private JSONNode ReadArray()
        {
            JSONArray node = new JSONArray();
            Expect('[');
            if (Peek() == ']')
            {
                m_pos++;
                return node;
            }
            while (true)
            {
                node.Add(ReadValue());
                char c = Peek();
                m_pos++;
                if (c == ']') { return node; }
                if (c != ',') { throw Error("expected ',' or ']'"); }
            }
        }

        private string ReadString()
        {
            Expect('"');
            StringBuilder builder = new StringBuilder();
            while (true)
            {
                if (m_pos >= m_text.Length) { throw Error("unterminated string"); }
                char c = m_text[m_pos++];
                if (c == '"') { return builder.ToString(); }
                if (c != '\\')
                {
                    builder.Append(c);
                    continue;
                }
                if (m_pos >= m_text.Length) { throw Error("unterminated string"); }
                char escape = m_text[m_pos++];
                switch (escape)
                {
                    case '"': builder.Append('"'); break;
                    case '\\': builder.Append('\\'); break;
                    case '/': builder.Append('/'); break;
                    case 'b': builder.Append('\b'); break;
                    case 'f': builder.Append('\f'); break;
                    case 'n': builder.Append('\n'); break;
                    case 'r': builder.Append('\r'); break;
                    case 't': builder.Append('\t'); break;
                    case 'u':
                        int code;
                        if (m_pos + 4 > m_text.Length
                            || !int.TryParse(m_text.Substring(m_pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                        {
                            throw Error("bad \\u escape");
                        }
                        builder.Append((char)code);
                        m_pos += 4;
                        break;
                    default:
                        throw Error("bad escape '\\" + escape + "'");
                }
            }
        }

        private JSONNode ReadNumber()
        {
            int start = m_pos;
            while (m_pos < m_text.Length && "+-0123456789.eE".IndexOf(m_text[m_pos]) >= 0) { m_pos++; }
            string text = m_text.Substring(start, m_pos - start);
            double number;
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                throw Error("bad number '" + text + "'");
            }
            // Keeps the number's text, where SimpleJSON stores a double. There, 9007199254740993
            // reads back as 9007199254740992; here it stays exact.
            return JSONData.Number(text);
        }
    }
}
