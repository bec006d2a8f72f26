// Stand-in for SimpleJSON: a parsed JSON node, handing the parsing on to Newtonsoft.Json. A
// missing member reads as a node that equals null.
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public class JSONNode
    {
        readonly JToken token;

        JSONNode(JToken token)
        {
            this.token = token;
        }

        bool IsNull
        {
            get { return token == null || token.Type == JTokenType.Null; }
        }

        public static JSONNode Parse(string aJSON)
        {
            return new JSONNode(JToken.Parse(aJSON));
        }

        public JSONNode this[string aKey]
        {
            get { return new JSONNode(token is JObject o ? o[aKey] : null); }
        }

        public int AsInt
        {
            get { return IsNull ? 0 : (int)token.Value<double>(); }
        }

        public static implicit operator string(JSONNode d)
        {
            return d == null || d.IsNull ? null : d.token.Type == JTokenType.String ? d.token.Value<string>() : d.token.ToString(Newtonsoft.Json.Formatting.None);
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
    }

    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            return JSONNode.Parse(aJSON);
        }
    }
}
