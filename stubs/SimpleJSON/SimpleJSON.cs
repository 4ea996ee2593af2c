// Replacement for the SimpleJSON library (no registry serves it): own code written from the game's calls.
// The game only reads parsed JSON: JSON.Parse, node[string], node[int], Count, Value, (string)node, ToString().
// Scalars (strings, numbers, bools) print quoted, as the callers expect (e.g. node["error"].ToString() == "\"2\"").
// A missing key or index yields an empty node (Value "", Count 0, indexable again), so chained lookups never throw.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public class JSONNode
    {
        /// <summary>
        /// Every missing lookup returns this one shared node. This stub defines no == operator, so
        /// node["absent"] == null is false here. In the library, a missing key gives a lazy node
        /// that compares equal to null.
        /// </summary>
        internal static readonly JSONNode Missing = new JSONNode();

        /// <summary>
        /// These indexers and Value are read-only here, whereas the library's also have setters for
        /// building JSON.
        /// </summary>
        public virtual JSONNode this[string key] { get { return Missing; } }
        public virtual JSONNode this[int index] { get { return Missing; } }
        public virtual int Count { get { return 0; } }
        public virtual string Value { get { return ""; } }
        /// <summary>
        /// The library's base ToString returns "JSONNode"; this stub returns an empty string.
        /// </summary>
        public override string ToString() { return ""; }

        public static implicit operator string(JSONNode node) { return (object)node == null ? null : node.Value; }

        internal static string Quote(string s)
        {
            var sb = new StringBuilder(s.Length + 2).Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            return sb.Append('"').ToString();
        }
    }

    // A string, number or boolean; Value is its text (numbers as written in the source).
    public class JSONData : JSONNode
    {
        readonly string data;
        public JSONData(string data) { this.data = data ?? ""; }
        public override string Value { get { return data; } }
        public override string ToString() { return Quote(data); }
    }

    public class JSONNull : JSONNode
    {
        public override string ToString() { return "null"; }
    }

    public class JSONArray : JSONNode
    {
        internal readonly List<JSONNode> items = new List<JSONNode>();
        public override JSONNode this[int index] { get { return index >= 0 && index < items.Count ? items[index] : Missing; } }
        public override int Count { get { return items.Count; } }
        public override string ToString()
        {
            var parts = new string[items.Count];
            for (int i = 0; i < parts.Length; i++) parts[i] = items[i].ToString();
            return "[" + string.Join(",", parts) + "]";
        }
    }

    // Keeps members in source order; int indexing returns the i-th member's value.
    public class JSONClass : JSONNode
    {
        internal readonly List<KeyValuePair<string, JSONNode>> members = new List<KeyValuePair<string, JSONNode>>();
        public override JSONNode this[string key]
        {
            get
            {
                for (int i = members.Count - 1; i >= 0; i--)
                    if (members[i].Key == key) return members[i].Value;
                return Missing;
            }
        }
        /// <summary>
        /// An index out of range gives Missing here, where the library returns null.
        /// </summary>
        public override JSONNode this[int index] { get { return index >= 0 && index < members.Count ? members[index].Value : Missing; } }
        public override int Count { get { return members.Count; } }
        public override string ToString()
        {
            var parts = new string[members.Count];
            for (int i = 0; i < parts.Length; i++) parts[i] = Quote(members[i].Key) + ":" + members[i].Value.ToString();
            return "{" + string.Join(",", parts) + "}";
        }
    }

    public static class JSON
    {
        // Empty or blank text (a failed WWW's) gives null, as the library's Parse does; malformed text throws FormatException.
        public static JSONNode Parse(string text)
        {
            if (string.IsNullOrEmpty(text) || text.Trim().Length == 0) return null;
            int pos = 0;
            JSONNode node = ParseValue(text, ref pos);
            SkipSpace(text, ref pos);
            if (pos != text.Length) throw Error("unexpected text after value", pos);
            return node;
        }

        static Exception Error(string msg, int pos) { return new FormatException("JSON Parse: " + msg + " at " + pos); }

        static void SkipSpace(string s, ref int pos)
        {
            while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++;
        }

        static void Expect(string s, ref int pos, char c)
        {
            SkipSpace(s, ref pos);
            if (pos >= s.Length || s[pos] != c) throw Error("expected '" + c + "'", pos);
            pos++;
        }

        static JSONNode ParseValue(string s, ref int pos)
        {
            SkipSpace(s, ref pos);
            if (pos >= s.Length) throw Error("unexpected end", pos);
            char c = s[pos];
            if (c == '{')
            {
                var obj = new JSONClass();
                pos++;
                SkipSpace(s, ref pos);
                if (pos < s.Length && s[pos] == '}') { pos++; return obj; }
                while (true)
                {
                    SkipSpace(s, ref pos);
                    if (pos >= s.Length || s[pos] != '"') throw Error("expected key string", pos);
                    string key = ParseString(s, ref pos);
                    Expect(s, ref pos, ':');
                    obj.members.Add(new KeyValuePair<string, JSONNode>(key, ParseValue(s, ref pos)));
                    SkipSpace(s, ref pos);
                    if (pos < s.Length && s[pos] == ',') { pos++; continue; }
                    Expect(s, ref pos, '}');
                    return obj;
                }
            }
            if (c == '[')
            {
                var arr = new JSONArray();
                pos++;
                SkipSpace(s, ref pos);
                if (pos < s.Length && s[pos] == ']') { pos++; return arr; }
                while (true)
                {
                    arr.items.Add(ParseValue(s, ref pos));
                    SkipSpace(s, ref pos);
                    if (pos < s.Length && s[pos] == ',') { pos++; continue; }
                    Expect(s, ref pos, ']');
                    return arr;
                }
            }
            if (c == '"') return new JSONData(ParseString(s, ref pos));
            int start = pos;
            while (pos < s.Length && (char.IsLetterOrDigit(s[pos]) || s[pos] == '-' || s[pos] == '+' || s[pos] == '.')) pos++;
            string word = s.Substring(start, pos - start);
            if (word == "null") return new JSONNull();
            if (word == "true" || word == "false") return new JSONData(word);
            double d;
            if (word.Length > 0 && double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return new JSONData(word);
            throw Error("unexpected token '" + (word.Length > 0 ? word : c.ToString()) + "'", start);
        }

        static string ParseString(string s, ref int pos)
        {
            var sb = new StringBuilder();
            pos++; // opening quote
            while (pos < s.Length)
            {
                char c = s[pos++];
                if (c == '"') return sb.ToString();
                if (c != '\\') { sb.Append(c); continue; }
                if (pos >= s.Length) break;
                char e = s[pos++];
                switch (e)
                {
                    case 'n': sb.Append('\n'); break;
                    case 't': sb.Append('\t'); break;
                    case 'r': sb.Append('\r'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u':
                        int code;
                        if (pos + 4 > s.Length || !int.TryParse(s.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                            throw Error("bad \\u escape", pos);
                        sb.Append((char)code);
                        pos += 4;
                        break;
                    default: sb.Append(e); break; // \" \\ \/ and anything else: the character itself
                }
            }
            throw Error("unterminated string", pos);
        }
    }
}
