/*
 * Singleton holding this session's int ids and an int-keyed Person dictionary, whose getter
 * returns the stored instance itself.
 */
using System.Collections.Generic;
using FenteVel.Entities;
 
public class PersonList : IZSingleton<PersonList>
{
    public List<int> PeopleInThisSession = new List<int>();
    private Dictionary<int, Person> list = new Dictionary<int, Person>();
    public Dictionary<int, Person> personList
    {
        get
        {
            return this.list;
        }
    }
}
