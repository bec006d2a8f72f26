/*
 * Fills a profile panel with name, age, location, XP, level, star rating, a remote profile picture
 * and a row of friend thumbnails. Callers set each field through the public setters. The image
 * setters and the friends query start coroutines or Graph API calls whose results arrive later and
 * write into the same Image components. GetInvitableFriends requests up to 50 friends, the
 * callback pulls out each picture URL, and AddFriendImageRoutine downloads them into
 * friendSprites, which fills friendsMiniImages in download order. OnDisable clears that list and
 * hides the thumbnails, so the next enable starts empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using System;

public class PlayerStatsPanelManager : MonoBehaviour
{
    public Image ProfileImage;
    public Text playerNameText;
    public Text playerAgeText;
    public Text playerLocationText;
    public Text playerXPText;
    public Text playerLevelText;
    public Text otherFriendsText;
    public GameObject otherFriendCircle;
    public GameObject friendsPanel;
    /// <summary>
    /// Star images filled from the first onward by setPlayerActiveStars.
    /// </summary>
    public Image[] ratingStars;
    public Image[] friendsMiniImages;
    public Image InceptorIcon;
    public Sprite fullStar;
    public Sprite halfStar;
    public Sprite emptyStar;
    public Text ratingsNumberText;
    /// <summary>
    /// Sprites downloaded since the panel was last enabled; the count picks the next thumbnail
    /// slot.
    /// </summary>
    private List<Sprite> friendSprites = new List<Sprite>();

    public void OnEnable()
    {
        // The icon shows only when a "Serial" key exists in PlayerPrefs; its value is not read.
        if(PlayerPrefs.HasKey("Serial"))
        {
            InceptorIcon.enabled = true;
        }
        else
        {
            InceptorIcon.enabled = false;
        }
    }

    public void OnDisable()
    {
        friendSprites.Clear();
        foreach (Image friend in friendsMiniImages)
            friend.gameObject.SetActive(false);
    }

    public void turnFriendsPanel(bool isOn)
    {
        friendsPanel.SetActive(isOn);
        // Rebuilds the layout now, so the panel's size reflects the friends panel turning on or
        // off within the same frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
    }

    public void setProfileImage(string url)
    {
        // Coroutines cannot start on an inactive GameObject, so the download is skipped when the
        // panel is hidden or the URL is empty.
        if (!String.IsNullOrEmpty(url)&& gameObject.activeInHierarchy)
        StartCoroutine(setProfileImageFromUrl(url));
    }
    public void setProfileImage(Sprite image)
    {
        ProfileImage.sprite = image;
    }

    public void setPlayerName(string name)
    {
        playerNameText.text = name;
    }
    public void setPlayerAge(int age)
    {
        playerAgeText.text = "AGE: "+age;
    }
    public void setPlayerLevel(int xp)
    {
       // The level comes from XP rather than being passed in: 1500 XP is at least 1000 and below
       // 2000, so the level is 5.
       int lvl = CalculateCurrentLevelFromExp(xp);
       playerLevelText.text = string.Empty+lvl;
    }

    /// <summary>
    /// Returns the index of the first threshold above xp. For example, 250 lies between 200 and 300
    /// and gives 2, 0 gives 1, and 20000 or more gives 10. Negative xp matches no band and
    /// gives 0.
    /// </summary>
    public static int CalculateCurrentLevelFromExp(int xp)
    {
        // Lower bounds of each level in ascending order; reaching the last entry gives the top
        // level.
        int[] maxExps = new int[] { 0, 200, 300, 500, 1000, 2000, 4000, 6000, 10000, 15000, 20000 };
        int result = 0;
        if (maxExps[maxExps.Length - 1] <= xp)
        {
            result = maxExps.Length - 1;
        }
        else
        {
            for (int i = 1; i < maxExps.Length; i++)
            {
                if (maxExps[i - 1] <= xp && maxExps[i] > xp)
                {
                    result = i;
                    break;
                }
            }
        }
        return result;
    }


    public void setPlayerLocation(string location)
    {
        playerLocationText.text = location;
    }

    public void setPlayerXPText(int xp)
    {
        playerXPText.text = string.Empty + xp;
    }

    public void setPlayerRatingsNumber(int ratings)
    {
        ratingsNumberText.text = string.Empty + ratings;
    }
    /// <summary>
    /// Walks the stars from the first, giving a full star per whole point and then one half star
    /// for a remaining half. With five stars, 3.7 gives full, full, full, half, empty (0.7 is at
    /// least 0.5 and leaves 0.2). Any remainder under 0.5 shows as empty.
    /// </summary>
    public void setPlayerActiveStars(float rating) 
    {
        for (int i=0; i<ratingStars.Length; i++)
        {
            if (rating >= 1.0f)
            {
                ratingStars[i].sprite = fullStar;
                rating--;
            }
            else if (rating >= 0.5f)
            {
                ratingStars[i].sprite = halfStar;
                rating-=0.5f;
            }
            else
            {
                ratingStars[i].sprite = emptyStar;
            }
        }
    }


    public void GetInvitableFriends()
    {
       // Requests id, first name and a 128 by 128 picture for at most 50 friends; only the picture
       // URL is used below.
       const string GET_INVITABLE_FRIENDS = "/me/friends?fields=id,first_name,picture.width(128).height(128)&limit=50";
        FB.API(GET_INVITABLE_FRIENDS, HttpMethod.GET, GetUserFriendsCallback);
    }

    private void GetUserFriendsCallback(IGraphResult result)
    {
        Debug.Log("GetUserFriendsCallback");
        // On a Graph error the error is logged and the thumbnails are left as they are.
        if (result.Error != null)
        {
            Debug.LogError(result.Error);
            return;
        }
        object data;
        if (result.ResultDictionary.TryGetValue("data", out data))
        {
            List<object> retrievedData = (List<object>)data;
            // When there are more friends than slots, the surplus is shown, so 12 friends with 5
            // slots gives "+7".
            if (retrievedData.Count > friendsMiniImages.Length)
            {
                otherFriendsText.text = "+" + (retrievedData.Count - friendsMiniImages.Length);
                otherFriendsText.gameObject.SetActive(true);
            }
            else
            {
                otherFriendsText.gameObject.SetActive(false);
            }
            // Downloads start only for as many friends as there are thumbnail slots.
            for (int i = 0; i < Mathf.Clamp(retrievedData.Count, 0, friendsMiniImages.Length); i++)
            {
                Debug.Log("Friends " + retrievedData.Count + ", images " + friendsMiniImages.Length);
                var url = DeserializePictureURL(retrievedData[i]);
                AddFriendImages(url);
                Debug.Log(i.ToString() + "° " + url + "/n");
            }
        }
    }

    /// <summary>
    /// Reads picture.data.url from one friend entry of the Graph response and returns null when the
    /// entry has no picture key.
    /// </summary>
    public static string DeserializePictureURL(object userObject)
    {
        var entry = userObject as Dictionary<string, object>;
        object pictureObj;
        if (entry.TryGetValue("picture", out pictureObj))
        {
            var pictureData = (Dictionary<string, object>)((Dictionary<string, object>)pictureObj)["data"];
            return (string)pictureData["url"];
        }
        return null;
    }

    private void AddFriendImages(string url)
    {
        StartCoroutine(AddFriendImageRoutine(url));
    }

    /// <summary>
    /// Downloads can finish in any order. Each finished picture fills the slot at the current
    /// sprite count minus one, not the friend's position in the response.
    /// </summary>
    private IEnumerator AddFriendImageRoutine(string url)
    {
        WWW www = new WWW(url);
        yield return www;

        friendSprites.Add(Sprite.Create(www.texture, new Rect(0f, 0f, www.texture.width, www.texture.height),
           new Vector2(0.5f, 0.5f)));
        if (friendSprites.Count <= friendsMiniImages.Length)
        {
            friendsMiniImages[friendSprites.Count - 1].gameObject.SetActive(true);
            friendsMiniImages[friendSprites.Count - 1].sprite = friendSprites[friendSprites.Count - 1];
            otherFriendCircle.SetActive(true);
        }
        else
        {
            otherFriendsText.text = "+"+ (friendsMiniImages.Length - friendSprites.Count).ToString();
            otherFriendCircle.SetActive(true);
        }
    }

    /// <summary>
    /// Swaps in the downloaded profile picture, using the whole texture with a centred pivot.
    /// </summary>
    private IEnumerator setProfileImageFromUrl(string url)
    {
        WWW www = new WWW(url);
        yield return www;

        ProfileImage.sprite = Sprite.Create(www.texture, new Rect(0f, 0f, www.texture.width, www.texture.height),
           new Vector2(0.5f, 0.5f));
    }
}
