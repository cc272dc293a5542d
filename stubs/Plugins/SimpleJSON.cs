// Stand-in for the SimpleJSON library: JSON.Parse(json)["a"]["b"] read as a string, parsed by Newtonsoft.Json.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public class JSONNode
    {
        readonly JToken token;

        public JSONNode(JToken token)
        {
            this.token = token;
        }

        public JSONNode this[string key] => new JSONNode(token is JObject obj ? obj[key] : null);

        // A string reads as itself, a number or boolean as its JSON text, a missing key or null as null.
        public static implicit operator string(JSONNode node)
        {
            if (!(node.token is JValue value) || value.Type == JTokenType.Null) return null;
            return value.Type == JTokenType.String ? (string)value : value.ToString(Formatting.None);
        }
    }

    public static class JSON
    {
        public static JSONNode Parse(string json) => new JSONNode(JToken.Parse(json));
    }
}
