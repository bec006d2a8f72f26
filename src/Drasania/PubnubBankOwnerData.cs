using SimpleJSON;

namespace DrasaNia
{
    /// <summary>
    /// Same single-field payload shape as PubnubAreaOwnerData.
    /// </summary>
    public class PubnubBankOwnerData
    {
        public string message;

        //JSON format for sending data to pubnub:
        // { 
        //    msg: message, 
        // }
        public string ToJSONString()
        {
            JSONNode json = new JSONClass();
            json ["msg"] = message;
            return json.ToString();
        }
    }
}
