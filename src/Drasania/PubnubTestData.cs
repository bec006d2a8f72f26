using SimpleJSON;

namespace DrasaNia
{
    public class PubnubTestData
    {
        public string message;

        // JSON format for sending data to pubnub:
		// { 
		//    name : nickname,
		//    msg: message, 
		// }
        public string ToJSONString()
        {

            JSONNode json = new JSONClass();
            json ["name"] = GameBehaviour.GameManager.PlayerData.nickName;
            json ["msg"] = message;

            return json.ToString(string.Empty);
        }
    }
}
