/*
 * Builds the profile screen for the signed-in user from database reads. On enable it reads the
 * user's public record into PlayerStats and passes its fields to PlayerStatsPanelManager, showing
 * the friends panel only when the user is logged in to Facebook. It also issues four separate
 * reads of per-class stats, which fill ClassStatsPanelManager. Each read answers through its own
 * callback, so parts of the page fill in separately and in any order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Firebase.Database;
using ZXing;
using ZXing.QrCode;

/// <summary>
/// Target type for reading a usersPublic entry; this page uses only username, experience, thumbnail
/// and country.
/// </summary>
public class PlayerStats
{
    public string username = string.Empty;
    public string thumbnail = string.Empty;
    public long createdAt;
    public int experience;
    public int matchCount;
    public string country=string.Empty;
    public bool online;
    public int level;

    public PlayerStats()
    {
    }

}

public class UIProfilePage : Page
{
    public ClassStatsPanelManager classStatsManager;
    public PlayerStatsPanelManager playerStatsManager;


    /// <summary>
    /// Maps class tab indexes to the stats key under the user's record; OnEnable queries indexes 0
    /// to 3.
    /// </summary>
    public Dictionary<int, string> classDictionary = new Dictionary<int, string>
    {
        {0, "assault"},
        {1, "sniper"},
        {2, "medic"},
        {3, "engineer"}
    };

    protected override void OnEnable()
    {
        base.OnEnable();

        string userIdentity = Auth.Instance.UserId;
        // Reads usersPublic/<user id>; on failure or a null result the player panel is left
        // unchanged.
        DataConnection.Instance.ReadValueAs<PlayerStats>(new string[] { "usersPublic", userIdentity }, (success, stats) =>
        {
            if (success && stats != null)
            {
                playerStatsManager.setPlayerName(stats.username);
                playerStatsManager.setPlayerXPText(stats.experience);
                playerStatsManager.setProfileImage(stats.thumbnail);
                // Experience feeds both the XP text and the level derived from it.
                playerStatsManager.setPlayerLevel(stats.experience);
                playerStatsManager.setPlayerLocation(stats.country);
                if (Facebook.Unity.FB.IsLoggedIn)
                {
                    playerStatsManager.GetInvitableFriends();
                    playerStatsManager.turnFriendsPanel(true);
                }
                else
                {
                    playerStatsManager.turnFriendsPanel(false);
                }
            }
        });

        for (int i = 0; i < 4; i++)
            RetrieveAndCompileClassTab(userIdentity, i);
    }

    public void RetrieveAndCompileClassTab(string userIdentity, int classIndex)
    {

        // Reads usersPublic/<user id>/stats/<class name>, so index 1 reads stats/sniper. The
        // lambda captures classIndex to tell the panel which tab to fill.
        DataConnection.Instance.ReadValueAs<DataEntities.CStats>(new string[] { "usersPublic", userIdentity, "stats", classDictionary[classIndex] }, (success, stats) =>
            {
                if (success && stats != null)
                {
                    classStatsManager.setBattlesCount(classIndex, stats.matchCount.ToString());
                    classStatsManager.setKillsCount(classIndex, stats.killCount.ToString());
                    // A zero divisor shows 0 instead of dividing. Otherwise wins over matches is
                    // passed as a fraction, so 3 wins in 12 matches gives 0.25.
                    if (stats.matchCount == 0)
                        classStatsManager.setWinsPercentage(classIndex, 0f);
                    else
                        classStatsManager.setWinsPercentage(classIndex, (float)stats.winCount / (float)stats.matchCount);
                    if (stats.deathCount == 0)
                        classStatsManager.setKDRatio(classIndex, 0f);
                    else
                        classStatsManager.setKDRatio(classIndex, (float)stats.killCount / (float)stats.deathCount);
                    // Accuracy is the mean of the recorded values, total divided by count.
                    if (stats.accuracyCount == 0)
                        classStatsManager.setAccuracyPercentage(classIndex, 0f);
                    else
                        classStatsManager.setAccuracyPercentage(classIndex, (float)stats.accuracyTotal / (float)stats.accuracyCount);
                }
                else
                {
                    // A failed or empty read shows "-" for the counts and 0 for each ratio.
                    classStatsManager.setBattlesCount(classIndex, "-");
                    classStatsManager.setKillsCount(classIndex, "-");
                    classStatsManager.setWinsPercentage(classIndex, 0f);
                    classStatsManager.setKDRatio(classIndex, 0f);
                    classStatsManager.setAccuracyPercentage(classIndex, 0f);
                }
            }
        );
    }

    public void OnBackButtonPressed()
    {
        ShowPage("MainMenu");
    }

    public void OnModifyPressed()
    {
        ShowPage("ProfileSettingsPage");
    }



    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
