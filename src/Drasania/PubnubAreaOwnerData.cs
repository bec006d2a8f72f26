/*
 * Wraps a single message in a JSON object under the key "msg" and returns its text.
 */
using SimpleJSON;

namespace DrasaNia
{
    public class PubnubAreaOwnerData
    {
        public string message;
        public string ToJSONString()
        {
            JSONNode json = new JSONClass();
            json ["msg"] = message;
            return json.ToString();
        }

    }

}
