/*
 * Shows one player in the lobby. InitPlayer stores the name, class and team, starts downloading
 * the avatar when a URL is given, and flags a change that Update applies on the next frame by
 * setting the name text and class icon. PlayerUpdate sets the class icon at once instead.
 * AskDestruction flips a one-shot Animator bool, and DestroyMe removes the object.
 */
using DG.Tweening;
using DG.Tweening.Core;
using FenteVel.Entities;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
public class LobbyUser : MonoBehaviour
{
    public string imgurl = string.Empty;
    public Text userName;
    public Image userImage;
    public Image classImage;
    public PlayerClassType pclass = PlayerClassType.NONE;
    public Team pteam = Team.NONE;

    /// <summary>
    /// PlayerUpdate and Update index this by (int)PlayerClassType.
    /// </summary>
    public List<Sprite> classIcons;

    private bool askDestruction;
    string uname;
    Sprite uimage;
    bool change;
    /// <summary>
    /// Fetched in Start, so AskDestruction needs Start to have run first.
    /// </summary>
    Animator anim;
    // Use this for initialization
    void Start()
    {
        anim = GetComponent<Animator>();
    }

    public void InitPlayer(string name, string imageurl, PlayerClassType classType, Team team)
    {
        uname = name;
        imgurl = imageurl;
        pclass = classType;
        change = true;
        pteam = team;
        if (!string.IsNullOrEmpty(imgurl))
        {
            StartCoroutine(GetUserImage(imgurl));
        }
    }

    public void PlayerUpdate(PlayerClassType classType, Team team)
    {
        pclass = classType;
        change = true;
        pteam = team;
        classImage.sprite = classIcons[(int)pclass];
        change = false;
    }

    public IEnumerator GetUserImage(string url)
    {
        if (!string.IsNullOrEmpty(url))
        {
            WWW www = new WWW(url);
            yield return www;
            // The sprite covers the whole downloaded texture and uses a centred pivot.
            userImage.sprite = Sprite.Create(www.texture as Texture2D, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
        }
    }

    public void AskDestruction()
    {
        // The guard makes repeated calls set the Animator bool only once.
        if (!askDestruction)
        {
            askDestruction = true;
            anim.SetBool("AskDestruction", askDestruction);
        }
    }

    public void DestroyMe()
    {
        Destroy(gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        if (change)
        {
            userName.text = uname;
            classImage.sprite = classIcons[(int)pclass];
            change = false;
        }
    }
}
