/*
 * Fills one user row for a list or leaderboard: a name, a distance or rank field, optional level
 * and XP fields, and an image URL. The leaderboard overload shows the rank at once and completes
 * the row when public data arrives asynchronously. isTactical records which layout was applied,
 * and Highlight tints the row's own Image.
 */
using static DataEntities;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UsersRecap : MonoBehaviour
{
    public Text userNameField;
    public Text levelField;
    public Text experienceField;
    public Text distanceField;

    public Image UserImage;

    string username;
    float distance;
    public string urlImg;

    int lvl;
    int exp;
    public Button btn;

    [HideInInspector]
    public UserEnt userEnt;
    public bool isTactical;

    public Color highlightColor = Color.yellow;

    // Use this for initialization
    void Start()
    {

    }

    public void InitUsersRecap(UserEnt newUser)
    {
        userEnt = newUser;
        userNameField.text = userEnt.name;
        // Distance is shown to one decimal place: 3.456 becomes 3.5 KM.
        distanceField.text = userEnt.dist.ToString("0.0") + " KM";
        levelField.gameObject.SetActive(false);
        experienceField.gameObject.SetActive(false);
        isTactical = true;
    }

    public void InitUsersRecap(KeyValuePair<int, DataEntities.LeaderboardUser> newUser)
    {
        userEnt = new UserEnt();
        userEnt.name = newUser.Value.username;
        userEnt.UserId = newUser.Value.userId;
        userNameField.text = newUser.Value.username;
        // Key is a zero-based rank, shown one-based: key 0 displays 1.
        distanceField.text = (newUser.Key + 1).ToString();
        levelField.gameObject.SetActive(false);
        experienceField.gameObject.SetActive(false);
        // The level and XP fields are shown only when this lookup succeeds with a user; otherwise
        // they stay hidden.
        QuickMatchDataConnection.Instance.GetUserPublicData(newUser.Value.userId, (success, user) =>
        {
            if (success)
            {
                if (user != null)
                {
                    userEnt = user;
                    levelField.text = "LVL. " + userEnt.lvl;
                    experienceField.text = "XP " + userEnt.exp;
                    levelField.gameObject.SetActive(true);
                    experienceField.gameObject.SetActive(true);
                    // Unlike the non-tactical path below, an empty URL leaves the previous urlImg
                    // in place.
                    if (!(string.IsNullOrEmpty(userEnt.urlImg)))
                    {
                        urlImg = userEnt.urlImg;
                    }
                }

            }
        });
        isTactical = false;
    }

    /// <summary>
    /// A call with a single UserEnt binds to the one-parameter overload above, so this one runs
    /// only when istactical is passed. A null user changes nothing.
    /// </summary>
    public void InitUsersRecap(UserEnt newUser, bool istactical = true)
    {
        if (newUser == null)
            return;
        userEnt = newUser;
        userNameField.text = userEnt.name;
        distanceField.text = userEnt.dist.ToString("0.0") + " KM";
        if (istactical)
        {
            levelField.gameObject.SetActive(false);
            experienceField.gameObject.SetActive(false);
            isTactical = true;
        }
        else
        {
            levelField.text = "LVL. " + userEnt.lvl;
            experienceField.text = "XP " + userEnt.exp;
            levelField.gameObject.SetActive(true);
            experienceField.gameObject.SetActive(true);
            urlImg = userEnt.urlImg;
            isTactical = false;
        }
    }

    IEnumerator LoadUrlImageAndApply()
    {
        WWW www = new WWW(urlImg);
        yield return www;
        Texture2D t = www.texture;
        var resized = t.Resize(64, 64);
        while (!resized)
        {
            resized = t.Resize(64, 64);
            yield return new WaitForSeconds(0.25f);
        }
        UserImage.sprite = Sprite.Create(t, new Rect(0f, 0f, t.width, t.height), new Vector2(0.5f, 0.5f));

    }

    internal void Highlight()
    {
        var image = GetComponent<Image>();
        if (image != null)
        {
            // Rows without an Image component are left unchanged.
            image.color = highlightColor;
        }
    }
}
