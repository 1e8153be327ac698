// Stand-in for MiniJSON (Json.Deserialize / Json.Serialize over Dictionary<string,object> and List<object>).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace MiniJSON
{
    public static class Json
    {
        // Objects become Dictionary<string,object>, arrays List<object>, integers long, other numbers double.
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try { return Parse(json); }
            catch (FormatException) { return null; }
        }

        internal static object Parse(string json)
        {
            try
            {
                int i = 0;
                object v = Read(json, ref i);
                Skip(json, ref i);
                // Text left after the value makes Deserialize return null in this stub, while the
                // public MiniJSON parser stops after the first value and ignores whatever follows
                // it.
                if (i != json.Length) throw new FormatException("JSON: text after the value at " + i);
                return v;
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is ArgumentOutOfRangeException) { throw new FormatException("JSON: unexpected end"); }
        }

        public static string Serialize(object obj)
        {
            var sb = new StringBuilder();
            Write(sb, obj);
            return sb.ToString();
        }

        static void Skip(string s, ref int i) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }

        static object Read(string s, ref int i)
        {
            Skip(s, ref i);
            char c = s[i];
            if (c == '{')
            {
                var d = new Dictionary<string, object>();
                i++; Skip(s, ref i);
                if (s[i] == '}') { i++; return d; }
                while (true)
                {
                    Skip(s, ref i);
                    if (s[i] != '"') throw new FormatException();
                    string k = ReadString(s, ref i);
                    Skip(s, ref i);
                    if (s[i++] != ':') throw new FormatException();
                    d[k] = Read(s, ref i);
                    Skip(s, ref i);
                    if (s[i] == ',') { i++; continue; }
                    if (s[i++] != '}') throw new FormatException();
                    return d;
                }
            }
            if (c == '[')
            {
                var l = new List<object>();
                i++; Skip(s, ref i);
                if (s[i] == ']') { i++; return l; }
                while (true)
                {
                    l.Add(Read(s, ref i));
                    Skip(s, ref i);
                    if (s[i] == ',') { i++; continue; }
                    if (s[i++] != ']') throw new FormatException();
                    return l;
                }
            }
            if (c == '"') return ReadString(s, ref i);
            int start = i;
            while (i < s.Length && "{}[],:\" \t\r\n".IndexOf(s[i]) < 0) i++;
            string w = s.Substring(start, i - start);
            if (w == "true") return true;
            if (w == "false") return false;
            if (w == "null") return null;
            if (w.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && long.TryParse(w, NumberStyles.Integer, CultureInfo.InvariantCulture, out long n)) return n;
            if (double.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out double d2)) return d2;
            throw new FormatException();
        }

        internal static string ReadString(string s, ref int i)
        {
            var sb = new StringBuilder();
            i++;
            while (true)
            {
                char c = s[i++];
                if (c == '"') return sb.ToString();
                if (c != '\\') { sb.Append(c); continue; }
                c = s[i++];
                switch (c)
                {
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'u': sb.Append((char)Convert.ToInt32(s.Substring(i, 4), 16)); i += 4; break;
                    default: sb.Append(c); break;
                }
            }
        }

        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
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
            sb.Append('"');
        }

        static void Write(StringBuilder sb, object o)
        {
            switch (o)
            {
                case null: sb.Append("null"); break;
                case string s: WriteString(sb, s); break;
                case bool b: sb.Append(b ? "true" : "false"); break;
                case IDictionary d:
                    sb.Append('{');
                    bool first = true;
                    foreach (DictionaryEntry e in d)
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        WriteString(sb, e.Key.ToString());
                        sb.Append(':');
                        Write(sb, e.Value);
                    }
                    sb.Append('}');
                    break;
                case IList l:
                    sb.Append('[');
                    for (int i = 0; i < l.Count; i++) { if (i > 0) sb.Append(','); Write(sb, l[i]); }
                    sb.Append(']');
                    break;
                case float f: sb.Append(f.ToString("R", CultureInfo.InvariantCulture)); break;
                case double db: sb.Append(db.ToString("R", CultureInfo.InvariantCulture)); break;
                case sbyte or byte or short or ushort or int or uint or long or ulong or decimal:
                    sb.Append(Convert.ToString(o, CultureInfo.InvariantCulture)); break;
                default: WriteString(sb, o.ToString()); break;
            }
        }
    }
}
