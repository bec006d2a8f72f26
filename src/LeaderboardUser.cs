using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the match results (FFAMatchResultManager, TDMatchResultManager): the player's
/// rank, class, name, kills, deaths, score and picture; the highlight marks the local player.
/// </summary>
public class LeaderboardUser : MonoBehaviour
{
    public List<Image> HighLight;
    public Image classIcon;
    public Image thumbnail;
    public Text rank;
    public Text gamerTag;
    public Text killCount;
    public Text deathCount;
    public Text Score;

    /// <summary>
    /// Loads the player's picture in the background; a player without one keeps the blank.
    /// </summary>
    public void GetThumbnailImg(string url)
    {
        if (!string.IsNullOrEmpty(url))
            StartCoroutine(LoadThumbnail(url));
    }

    private IEnumerator LoadThumbnail(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
            thumbnail.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
    }
}
