/*
 * Fills a UI profile bar with the signed-in player's name, picture, level and experience. Enabling
 * the component starts a coroutine that waits for Auth to report a sign-in, shows the configured
 * start values while the account is anonymous, then waits for a non-anonymous account before
 * reading the player's public stats through DataConnection. The read callback sets the name,
 * starts a thumbnail download and turns experience into a level. The profile button opens its page
 * only after that wait ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// User profile bar that will display user name, faction(?), level, and other connected user data
/// </summary>
public class ProfileBar : MonoBehaviour {
    
    public Text Username;
    public Text ClanName;
    public Text Level;
    public Text Exp;
    public Text LevelBG;
    public Image UserImg;
    public Image Faction;
    public Sprite startsprite;
    public string startusername;
    public string startlevel;
    public string startexp;
    /// <summary>
    /// Both hold the same stats object after a successful read, so a later re-enable can tell the
    /// data is already loaded.
    /// </summary>
    private PlayerStats lastStats = null;
    private PlayerStats newStats = null;
    private bool canClick = false;

    // Use this for initialization
    void Start() {

    }

    void OnEnable() {
        StartCoroutine(AwaitSignIn());
    }

    private IEnumerator AwaitSignIn() {
        // Skips reloading when a previous read succeeded, since both fields then refer to one
        // object.
        if (lastStats != null && newStats != null && lastStats == newStats) {
            yield break;
        }
        while (!Auth.signedIn) {
            yield return null;
        }
        // Anonymous users see the inspector-set placeholders until they sign in with a real
        // account.
        if (Auth.Instance.IsAnonymous) {
            Username.text = startusername;
            Level.text = startlevel;
            LevelBG.text = Level.text;
            Exp.text = startexp;
            UserImg.sprite = this.startsprite;
        }
        while (Auth.Instance.IsAnonymous) {
            yield return null;
        }
        // Set before the stats read finishes, so the profile page can open while data is still
        // loading.
        canClick = true;
        string uid = Auth.Instance.UserId;
        DataConnection.Instance.ReadValueAs(new string[] { "usersPublic", uid }, (bool success, PlayerStats stats) => {
            Debug.Log("username is null' " + (Username == null));
            if (success && stats != null) {
                newStats = stats;
                Debug.Log("thumbnail is " + stats.thumbnail);
                Username.text = stats.username;
                setProfileImage(stats.thumbnail);
                setPlayerLevel(stats.experience);
                lastStats = newStats;
            }
        });
    }

    public void OnDisable() {
    }

    public void setProfileImage(string url) {
        // Coroutines cannot start on an inactive object, so the download is skipped when the bar
        // is hidden.
        if (!string.IsNullOrEmpty(url) && this.gameObject.activeInHierarchy) {
            StartCoroutine(SetProfileImageFromUrl(url));
        }
    }

    private IEnumerator SetProfileImageFromUrl(string url) {
        WWW www = new WWW(url);
        yield return www;
        // The sprite spans the whole downloaded texture with its pivot at the centre.
        UserImg.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
    }

    public void setPlayerLevel(int xp) {
        // Level i covers xp from levels[i-1] up to but not including levels[i].
        int[] levels = { 0, 200, 300, 500, 1000, 2000, 4000, 6000, 10000, 15000, 20000 };

        int l = 0;

        // 20000 xp and more give the top level, 10, with no next threshold shown.
        if (levels[levels.Length-1] <= xp) {
            l = levels.Length-1;
            this.Exp.text = "XP " + xp + " // <color=#888888>-----</color>";
        } else {
            // For example, 750 xp matches 500 <= 750 < 1000 at i = 4, giving level 4 with 1000
            // shown as the next threshold. Negative xp matches nothing, leaving level 0 and the
            // Exp text unchanged.
            for (int i=1; i<levels.Length; i++) {
                if (levels[i-1] <= xp && levels[i] > xp) {
                    l = i;
                    this.Exp.text = "XP " + xp + " // <color=#888888>" + levels[i].ToString() + "</color>";
                    break;
                }
            }
        }

        this.Level.text = l.ToString();
        this.LevelBG.text = Level.text;
    }

    public void OnProfilePressed() {
        // Stays false until the sign-in wait ends, so early presses do nothing.
        if(canClick) {
            PageManager.Instance.ShowPage("ProfilePage");
        }
    }

    public void OnSettingsPressed() {
        PageManager.Instance.ShowPage("OptionPage");
    }

    public void OnInceptorSettingsPressed() {
        PageManager.Instance.ShowPage("InceptorSettingsPage");
    }

    // Update is called once per frame
    void Update() {

    }
}
