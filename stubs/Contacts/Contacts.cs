// Stand-in for the native contacts plugin (the phone's address book, a device): the phone's
// contacts are those the host was given (--contacts "NAME <EMAIL>;..."); none without it.
using System.Collections.Generic;
using System.Linq;

public class Contact
{
    public string Name;
    public string Email;
}

public static class Contacts
{
    static string device = "";

    public static List<Contact> ContactsList = new List<Contact>();

    /// <summary>The host's setting: the phone's address book.</summary>
    public static void SetDeviceContacts(string list)
    {
        device = list ?? "";
    }

    public static void LoadContactList()
    {
        ContactsList = device.Split(';').Where(c => c.Trim().Length > 0).Select(c => c.Split('<', 2))
            .Select(c => new Contact { Name = c[0].Trim(), Email = c.Length > 1 ? c[1].TrimEnd('>', ' ') : null }).ToList();
    }
}
