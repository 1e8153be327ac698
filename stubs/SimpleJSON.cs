// Stand-in for SimpleJSON (JSONNode tree with JSON.Parse and ToString); parsing is shared with the MiniJSON stand-in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON) => JSONNode.Parse(aJSON);
    }

    // A missing key or index reads as a JSONMissing node: it is == null, reads as null/0/false/empty,
    // and writing through it adds the written value to the node it was read from.
    public abstract class JSONNode
    {
        public virtual JSONNode this[int aIndex] { get => null; set { } }
        public virtual JSONNode this[string aKey] { get => null; set { } }
        public virtual string Value => "";
        public virtual int Count => 0;
        public virtual IEnumerable<string> Keys => Array.Empty<string>();
        public virtual void Add(string aKey, JSONNode aItem) { }
        public void Add(JSONNode aItem) => Add(null, aItem);
        public virtual IEnumerator<JSONNode> GetEnumerator() { yield break; }

        public virtual double AsDouble => double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0;
        public int AsInt => (int)AsDouble;
        public float AsFloat => (float)AsDouble;
        public virtual bool AsBool => bool.TryParse(Value, out bool b) ? b : !string.IsNullOrEmpty(Value);
        public virtual JSONArray AsArray => this as JSONArray;
        public virtual JSONObject AsObject => this as JSONObject;

        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON)) return new JSONMissing(null, null);
            return From(MiniJSON.Json.Parse(aJSON));
        }

        static JSONNode From(object o)
        {
            switch (o)
            {
                case null: return new JSONNull();
                case string s: return new JSONString(s);
                case bool b: return new JSONBool(b);
                case long l: return new JSONNumber(l);
                case double d: return new JSONNumber(d);
                case List<object> list:
                    var a = new JSONArray();
                    foreach (object e in list) a.Add(From(e));
                    return a;
                default:
                    var obj = new JSONObject();
                    foreach (var kv in (Dictionary<string, object>)o) obj.Add(kv.Key, From(kv.Value));
                    return obj;
            }
        }

        internal abstract void WriteTo(StringBuilder sb);

        public override string ToString()
        {
            var sb = new StringBuilder();
            WriteTo(sb);
            return sb.ToString();
        }

        internal static bool IsNull(object o) => o is null || o is JSONNull || o is JSONMissing;
        public static bool operator ==(JSONNode a, object b) => ReferenceEquals(a, b) || (IsNull(a) ? IsNull(b) : a.Equals(b));
        public static bool operator !=(JSONNode a, object b) => !(a == b);
        public override bool Equals(object obj) => ReferenceEquals(this, obj);
        public override int GetHashCode() => base.GetHashCode();

        public static implicit operator JSONNode(string s) => s == null ? new JSONNull() : new JSONString(s);
        public static implicit operator JSONNode(double n) => new JSONNumber(n);
        public static implicit operator JSONNode(bool b) => new JSONBool(b);
        public static implicit operator string(JSONNode d) => d == null ? null : d.Value;
        public static implicit operator int(JSONNode d) => d == null ? 0 : d.AsInt;
        public static implicit operator float(JSONNode d) => d == null ? 0 : d.AsFloat;
        public static implicit operator bool(JSONNode d) => d == null ? false : d.AsBool;
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> list = new List<JSONNode>();

        public override JSONNode this[int aIndex]
        {
            get => aIndex >= 0 && aIndex < list.Count ? list[aIndex] : new JSONMissing(this, null);
            set
            {
                if (value == null) value = new JSONNull();
                if (aIndex >= 0 && aIndex < list.Count) list[aIndex] = value;
                else list.Add(value);
            }
        }
        public override int Count => list.Count;
        public override void Add(string aKey, JSONNode aItem) => list.Add(aItem == null ? new JSONNull() : aItem);
        public override IEnumerator<JSONNode> GetEnumerator() => list.GetEnumerator();

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < list.Count; i++)
            {
                if (i > 0) sb.Append(',');
                list[i].WriteTo(sb);
            }
            sb.Append(']');
        }
    }

    public class JSONObject : JSONNode
    {
        readonly OrderedDictionary<string, JSONNode> dict = new OrderedDictionary<string, JSONNode>();

        public override JSONNode this[string aKey]
        {
            get => dict.TryGetValue(aKey, out JSONNode n) ? n : new JSONMissing(this, aKey);
            set => Add(aKey, value);
        }
        public override JSONNode this[int aIndex]
        {
            // An index out of range gives a detached missing node here, where SimpleJSON's object
            // returns null. Both compare == null, but here reading Value or AsInt from the result
            // gives empty or 0 instead of a NullReferenceException.
            get => aIndex >= 0 && aIndex < dict.Count ? dict.GetAt(aIndex).Value : new JSONMissing(null, null);
            set { if (aIndex >= 0 && aIndex < dict.Count) dict.SetAt(aIndex, value == null ? new JSONNull() : value); }
        }
        public override int Count => dict.Count;
        public override IEnumerable<string> Keys => dict.Keys;
        public override void Add(string aKey, JSONNode aItem) => dict[aKey ?? Guid.NewGuid().ToString()] = aItem == null ? new JSONNull() : aItem;
        public override IEnumerator<JSONNode> GetEnumerator() => dict.Values.GetEnumerator();

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('{');
            bool first = true;
            foreach (var kv in dict)
            {
                if (!first) sb.Append(',');
                first = false;
                MiniJSON.Json.WriteString(sb, kv.Key);
                sb.Append(':');
                kv.Value.WriteTo(sb);
            }
            sb.Append('}');
        }
    }

    public class JSONString : JSONNode
    {
        readonly string data;
        public JSONString(string aData) { data = aData; }
        public override string Value => data;
        internal override void WriteTo(StringBuilder sb) => MiniJSON.Json.WriteString(sb, data);
        // A string node equals a string (or string node) of the same text: node["Type"] == "Item".
        public override bool Equals(object obj) => obj is string s ? data == s : obj is JSONString j && data == j.data;
        public override int GetHashCode() => data.GetHashCode();
    }

    public class JSONNumber : JSONNode
    {
        readonly double data;
        public JSONNumber(double aData) { data = aData; }
        public override string Value => data.ToString("R", CultureInfo.InvariantCulture);
        public override double AsDouble => data;
        internal override void WriteTo(StringBuilder sb) => sb.Append(Value);
    }

    public class JSONBool : JSONNode
    {
        readonly bool data;
        public JSONBool(bool aData) { data = aData; }
        public override string Value => data ? "true" : "false";
        public override bool AsBool => data;
        internal override void WriteTo(StringBuilder sb) => sb.Append(Value);
    }

    public class JSONNull : JSONNode
    {
        public override string Value => "null";
        public override bool AsBool => false;
        internal override void WriteTo(StringBuilder sb) => sb.Append("null");
    }

    // What a missing key or index reads as. parent null: detached (nothing to write back to).
    sealed class JSONMissing : JSONNode
    {
        readonly JSONNode parent;
        readonly string key;
        JSONNode made;

        public JSONMissing(JSONNode aParent, string aKey) { parent = aParent; key = aKey; }

        JSONNode Make(JSONNode n)
        {
            if (made != null) return made;
            made = n;
            if (parent != null) parent.Add(key, n);
            return n;
        }

        public override JSONNode this[int aIndex]
        {
            get => new JSONMissing(this, null);
            set => Make(new JSONArray()).Add(value);
        }
        public override JSONNode this[string aKey]
        {
            get => new JSONMissing(this, aKey);
            set => Make(new JSONObject())[aKey] = value;
        }
        public override void Add(string aKey, JSONNode aItem) => Make(aKey == null ? new JSONArray() : new JSONObject()).Add(aKey, aItem);
        /// <summary>
        /// Unless a value was already written through this node, AsArray and AsObject give a new
        /// node that is not attached, so items added to it never reach the parent. SimpleJSON's
        /// lazy node attaches the array or object it returns to its parent.
        /// </summary>
        public override JSONArray AsArray => made as JSONArray ?? new JSONArray();
        public override JSONObject AsObject => made as JSONObject ?? new JSONObject();
        public override bool AsBool => false;
        internal override void WriteTo(StringBuilder sb) => sb.Append("null");
    }
}
