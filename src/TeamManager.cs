/*
 * Keeps a lobby list of users keyed by an int. AddUser creates the dictionary on first use and
 * updates class and team when the key exists; otherwise it instantiates userPrefab under
 * usersContainer and initialises it. RemoveUser has the entry destroy itself and drops the key.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FenteVel;

public class TeamManager : MonoBehaviour
{
    Text assaultUnits;
    Text sniperUnits;
    Text medicUnits;
    Text engineerUnits;
    public GameObject usersContainer;
    public GameObject userPrefab;

    public Text assault;
    public Text sniper;
    public Text medic;
    public Text engineer;
    public Text Total;


    public Dictionary<int, LobbyUser> users;

    // Start is called before the first frame update
    void Start()
    {

    }

    public void AddUser(int key, string username, string imgurl, PlayerClassType ptype, Team pteam)
    {

        if (users == null)
        {
            users = new Dictionary<int, LobbyUser>();
        }
        if (users.ContainsKey(key))
        {
            users[key].PlayerUpdate(ptype, pteam);
        }
        else
        {
            GameObject go = Instantiate(userPrefab, usersContainer.transform);
            LobbyUser player = go.GetComponent<LobbyUser>();
            player.InitPlayer(username, imgurl, ptype, pteam);
            users.Add(key, player);
        }

    }
    public void RemoveUser(int key)
    {

        // The key must be present and AddUser must have run at least once, otherwise this throws
        // before anything is removed.
        users[key].AskDestruction();
        users.Remove(key);


    }
    public void UpdateCount(int t, int a, int s, int m, int e)
    {
        // Counts are padded to two digits, so 5 shows as 05 and 120 stays 120.
        Total.text = t.ToString("00");
        assault.text = a.ToString("00");
        sniper.text = s.ToString("00");
        medic.text = m.ToString("00");
        engineer.text = e.ToString("00");
    }
    // Update is called once per frame
    void Update()
    {

    }
}
