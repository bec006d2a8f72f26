using System;
using SimpleJSON;

namespace DrasaNia
{
	public class PubnubChatData
	{
		public string message;
		public string channel;

		//JSON format for sending data to pubnub:
		// { 
		//    nickname : nickname,
		//    msg: message, 
		// }
		public string ToJSONString()
		{
			JSONNode json = new JSONClass();
			json ["channel"] = channel;
			json ["nickname"] = Managers.GameManager.PlayerData.nickName;
			json ["msg"] = message;
			DateTime time = System.DateTime.Now;
			json ["time"] = time.ToShortTimeString();
			return json.ToString(string.Empty);
		}
	}
}
