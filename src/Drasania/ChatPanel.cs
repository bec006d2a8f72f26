using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DrasaNia
{
	/// <summary>The chat panel: the fold button and the area with the three chats.</summary>
	public class ChatPanel : GameBehaviour
	{
		public GameObject foldButton;
		public ChatAreaController chatAreaController;

		public void ShowFoldButton()
		{
			foldButton.SetActive(true);
		}
	}

	/// <summary>
	/// The national, regional and local chats, one shown at a time, each a label with its
	/// messages; PublishMessage sends the typed message to the chat shown.
	/// </summary>
	public class ChatAreaController : GameBehaviour
	{
		public UILabel nationalGridArea;
		public UILabel regionalGridArea;
		public UILabel localGridArea;
		public UIInput messageInput;

		public void ShowNational() { Show(nationalGridArea); }
		public void ShowRegional() { Show(regionalGridArea); }
		public void ShowLocal() { Show(localGridArea); }

		void Show(UILabel area)
		{
			foreach (var a in new[] { nationalGridArea, regionalGridArea, localGridArea })
				a.gameObject.SetActive(a == area);
		}

		public void UpdateChatHistory(UILabel area, List<ChatMessageData> messages)
		{
			area.text = string.Join("\n", messages.OrderBy(m => m.timeToken).Select(m => m.nickName + ": " + m.message));
		}

		public void UpdateChatMessage(UILabel area, ChatMessageData message)
		{
			area.text = (area.text.Length > 0 ? area.text + "\n" : "") + message.nickName + ": " + message.message;
		}

		public void PublishMessage()
		{
			UILabel shown = new[] { nationalGridArea, regionalGridArea, localGridArea }.First(a => a.gameObject.activeSelf);
			string channel = shown == nationalGridArea ? PubnubManager.NationalChannel : shown == regionalGridArea ? PubnubManager.RegionalChannel : PubnubManager.LocalChannel;
			PubnubManager.PublishToChatChannel(channel, new PubnubChatData { channel = channel, message = messageInput.value });
			messageInput.value = "";
		}
	}
}
