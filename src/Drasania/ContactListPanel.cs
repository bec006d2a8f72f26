using System.Collections.Generic;
using System.Linq;

namespace DrasaNia
{
	/// <summary>The invite panel's list of the phone's contacts, by name.</summary>
	public class ContactListPanel : GameBehaviour
	{
		public UILabel list;

		public void Init(IEnumerable<Contact> contacts)
		{
			list.text = string.Join("\n", contacts.Select(c => c.Name));
		}
	}
}
