// Stand-in for the native contacts plugin (the phone's address book, a device): the stand-in
// phone has no contacts.
using System.Collections.Generic;

public class Contact
{
    public string Name;
}

public static class Contacts
{
    public static List<Contact> ContactsList = new List<Contact>();

    public static void LoadContactList()
    {
        ContactsList = new List<Contact>();
    }
}
