// Stand-in for SimpleJSON: a JSON node, handing the parsing and writing on to Newtonsoft.Json. A
// missing member or item reads as a node that equals null; an object or array node can be
// written to (a string value or another node).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public class JSONNode : IEnumerable
    {
        internal readonly JToken token;

        internal JSONNode(JToken token)
        {
            this.token = token;
        }

        internal static JSONNode Wrap(JToken token)
        {
            return token is JArray ? new JSONArray((JArray)token) : token is JObject ? new JSONClass((JObject)token) : new JSONNode(token);
        }

        bool IsNull
        {
            get { return token == null || token.Type == JTokenType.Null; }
        }

        /// <summary>Parses JSON text; a string that looks like a date stays a string, as SimpleJSON keeps it.</summary>
        public static JSONNode Parse(string aJSON)
        {
            using (var reader = new Newtonsoft.Json.JsonTextReader(new System.IO.StringReader(aJSON)) { DateParseHandling = Newtonsoft.Json.DateParseHandling.None })
                return Wrap(JToken.ReadFrom(reader));
        }

        public JSONNode this[string aKey]
        {
            get { return Wrap(token is JObject o ? o[aKey] : null); }
            // Writing a key throws unless this node wraps an object. A missing member's node has a
            // null token and gives a NullReferenceException, and any other node gives an
            // InvalidCastException. SimpleJSON's lazy node for a missing member would instead
            // create the object and add it to its parent.
            set { ((JObject)token)[aKey] = value == null ? JValue.CreateNull() : value.token; }
        }

        public JSONNode this[int aIndex]
        {
            get { return Wrap(token is JArray a && aIndex >= 0 && aIndex < a.Count ? a[aIndex] : null); }
        }

        public bool HasKey(string aKey)
        {
            return token is JObject o && o.ContainsKey(aKey);
        }

        public int Count
        {
            get { return token is JContainer c ? c.Count : 0; }
        }

        /// <summary>The items of an array, or the values of an object's members.</summary>
        public IEnumerable<JSONNode> Childs
        {
            get { return token is JObject o ? o.Properties().Select(p => Wrap(p.Value)) : token is JArray a ? a.Select(Wrap) : Enumerable.Empty<JSONNode>(); }
        }

        public IEnumerator GetEnumerator()
        {
            return Childs.GetEnumerator();
        }

        public string Value
        {
            get { return IsNull ? "" : token.Type == JTokenType.String ? token.Value<string>() : token.ToString(Newtonsoft.Json.Formatting.None); }
        }

        public JSONArray AsArray
        {
            get { return this as JSONArray; }
        }

        public int AsInt
        {
            get { return (int)AsDouble; }
        }

        public long AsLong
        {
            get { return (long)AsDouble; }
        }

        public float AsFloat
        {
            get { return (float)AsDouble; }
        }

        double AsDouble
        {
            get
            {
                double value;
                return IsNull ? 0 : token.Type == JTokenType.Integer || token.Type == JTokenType.Float ? token.Value<double>()
                    : double.TryParse(Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value) ? value : 0;
            }
        }

        public bool AsBool
        {
            get { return !IsNull && (token.Type == JTokenType.Boolean ? token.Value<bool>() : Value.ToLowerInvariant() == "true"); }
        }

        public static implicit operator string(JSONNode d)
        {
            return d == null || d.IsNull ? null : d.Value;
        }

        public static implicit operator JSONNode(string s)
        {
            return new JSONNode(s == null ? JValue.CreateNull() : new JValue(s));
        }

        public static bool operator ==(JSONNode a, object b)
        {
            if (b == null)
                return ReferenceEquals(a, null) || a.IsNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return IsNull ? "null" : token.ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>The node as JSON, each level indented by aPrefix ("" writes it on one line).</summary>
        public string ToString(string aPrefix)
        {
            // Only whether aPrefix is empty matters here: any other prefix gives Newtonsoft's own
            // Indented layout, and the prefix's characters are never written.
            return string.IsNullOrEmpty(aPrefix) ? ToString() : token.ToString(Newtonsoft.Json.Formatting.Indented);
        }
    }

    public class JSONArray : JSONNode, IEnumerable<JSONNode>
    {
        internal JSONArray(JArray token) : base(token)
        {
        }

        public JSONArray() : base(new JArray())
        {
        }

        public new IEnumerator<JSONNode> GetEnumerator()
        {
            return Childs.GetEnumerator();
        }
    }

    public class JSONClass : JSONNode
    {
        internal JSONClass(JObject token) : base(token)
        {
        }

        public JSONClass() : base(new JObject())
        {
        }
    }

    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            return JSONNode.Parse(aJSON);
        }
    }
}
