using System.Collections.Generic;

namespace DrasaNia
{
	/// <summary>
	/// The invite panel's list of the phone's contacts: a row a contact, named after it; picking
	/// a row puts its e-mail into the invite panel's e-mail field.
	/// </summary>
	public class ContactListPanel : GameBehaviour
	{
		public UnityEngine.GameObject gridRoot;
		public ListButton contactItemPrefab;

		public void Init(IEnumerable<Contact> contacts)
		{
			foreach (var contact in contacts)
			{
				var item = Instantiate(contactItemPrefab, gridRoot);
				item.name = contact.Name;
				item.GetComponent<UILabel>().text = contact.Name;
				var email = contact.Email;
				item.Init(() => GUIManager.inviteFriendsPanel.email.value = email);
			}
		}
	}
}
