/*
 * Shows the top ten leaderboard rows in a tab. Each enable restarts a coroutine that waits for
 * this tab to be current and reads entries one at a time from DataConnection. It then fills pooled
 * UsersRecap rows and downloads each non-tactical user's picture. Pressing a row fills the player
 * and class stat panels, and disabling destroys the rows so each enable rebuilds the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


public class UILeaderboard : Tab
{
    public RectTransform Container;
    public GameObject UserRecapPrefab;
    public GameObject ProfilePage;
    public PlayerStatsPanelManager pstat;
    public ClassStatsPanelManager cstat;
    public GameObject loading;
    private bool fillleaderboard;
    bool LoadingNewUser;
    int startList;
    int indexNull;
    Coroutine populateLeaderBoard;
    bool finished;
    public Sprite defaultImage;
    /// <summary>
    /// Row objects are kept by display position. An existing one is reused, and a row is appended
    /// only when it is first made.
    /// </summary>
    List<GameObject> leaderBoardObj = new List<GameObject>();

    /// <summary>
    /// This is the key of the row to highlight. Keys start at startList, which is 0 here, so -1
    /// matches no row.
    /// </summary>
    int currentLeaderboardLocation = -1;
    int endList = 10;
    void Start()
    {

    }

    protected override void OnEnable()
    {

        base.OnEnable();
        InitLeaderBoard();
    }

    /// <summary>
    /// Arms the load loop: PopulateLeaderboard sends a new read only while LoadingNewUser is true.
    /// </summary>
    public void FillLeaderboard()
    {
        LoadingNewUser = true;
        fillleaderboard = true;
    }

    protected override void OnDisable()
    {

        if (populateLeaderBoard != null)
        {
            StopCoroutine(populateLeaderBoard);
        }

        // Textures are destroyed only for downloaded pictures; rows showing the default sprite and
        // tactical rows keep theirs.
        foreach (GameObject obj in leaderBoardObj)
        {
            UsersRecap userRecap = obj.GetComponent<UsersRecap>();
            if (userRecap != null && !userRecap.isTactical && userRecap.UserImage.sprite != defaultImage && userRecap.UserImage.sprite.texture != null)
            {
                Destroy(userRecap.UserImage.sprite.texture);
            }
            Destroy(obj);
        }
        leaderBoardObj.Clear();
        populateLeaderBoard = null;

    }


    public void InitLeaderBoard()
    {
        loading.SetActive(true);
        string UID = IZSingleton<Auth>.Instance.UserId;
        FillLeaderboard();
        startList = 0;
        endList = 9;

        if (populateLeaderBoard != null)
        {
            StopCoroutine(populateLeaderBoard);

        }
        // The previous run is stopped first so that two coroutines never fill the same rows.
        populateLeaderBoard = StartCoroutine(PopulateLeaderboard());
        fillleaderboard = false;

    }

    IEnumerator PopulateLeaderboard()
    {
        // Polls every 0.25 s until this tab is the current tab of its tab manager.
        do
        {
            yield return new WaitForSeconds(0.25f);
        } while (mTabManager.currentTab != this);
        leaderBoardObj = new List<GameObject>();
        int Index = 0;


        Dictionary<int, DataEntities.LeaderboardUser> leaderboardUsers = new Dictionary<int, DataEntities.LeaderboardUser>();
        // Each slot gets up to three reads: the first plus two retries. After a third failure the
        // slot is skipped and tries resets, so if slot 4 fails three times no key 4 is stored and
        // loading moves on to slot 5.
        int tries = 2;
        while (Index < 10)
        {
            // Only one read is out at a time; every callback branch sets LoadingNewUser back to
            // true so the next read or retry can start.
            if (LoadingNewUser)
            {
                LoadingNewUser = false;

                IZSingleton<DataConnection>.Instance.ReadValueAs(new string[] { "leaderboard", (startList + Index).ToString() }, (bool success, DataEntities.LeaderboardUser result) =>
                {
                    if (success && result != null)
                    {
                        leaderboardUsers.Add(startList + Index, result);

                        LoadingNewUser = true;

                        Index++;
                        tries = 2;

                    }
                    else if (tries > 0)
                    {
                        LoadingNewUser = true;
                        tries--;
                    }
                    else
                    {
                        LoadingNewUser = true;
                        Index++;
                        tries = 2;

                    }

                });
            }
            // Yields one frame per pass, which gives the read callback a chance to run before the
            // loop checks again.
            yield return null;
        }


        Index = 0;
        foreach (var u in leaderboardUsers)
        {
            GameObject PoolObject;
            if (leaderBoardObj.Count <= Index)
            {
                PoolObject = Instantiate(UserRecapPrefab, Container);
            }
            else
            {
                PoolObject = leaderBoardObj[Index];
                PoolObject.SetActive(true);
            }


            UsersRecap userComp = PoolObject.GetComponent<UsersRecap>();

            if (userComp != null)
            {
                userComp.InitUsersRecap(u);

                if (u.Key == currentLeaderboardLocation)
                {
                    userComp.Highlight();
                }

                userComp.btn.onClick.RemoveAllListeners();
                userComp.btn.onClick.AddListener(() => { OnUserPressed(userComp); });

            }
            if (leaderBoardObj.Count <= Index)
            {
                leaderBoardObj.Add(PoolObject);
            }

            Index++;
            // The loading indicator hides once the first row is filled, and after that rows appear
            // 0.25 s apart.
            loading.SetActive(false);
            yield return new WaitForSeconds(0.25f);

        }

        // Pictures are fetched one after another once all rows exist. Rows with no URL keep their
        // current sprite.
        foreach (GameObject obj in leaderBoardObj)
        {
            UsersRecap u = obj.GetComponent<UsersRecap>();
            if (u != null && !u.isTactical)
            {
                if (!string.IsNullOrEmpty(u.urlImg))
                {
                    WWW www = new WWW(u.urlImg);
                    yield return www;

                    Texture2D tex = www.texture;
                    u.UserImage.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)); ;

                }


            }
        }

    }

    void OnMainProfilePressed()
    {
        IZSingleton<PageManager>.Instance.ShowPage("ProfilePage");
    }

    public void OnUserPressed(UsersRecap sender)
    {
        // Tactical users have no profile to open, so the press is ignored.
        if (sender.userEnt.isTacticalUser)
            return;

        pstat.setPlayerName(sender.userEnt.name);
        pstat.setPlayerLevel(sender.userEnt.exp);
        pstat.setPlayerXPText(sender.userEnt.exp);
        pstat.setProfileImage(sender.UserImage.sprite);
        // Name, level, XP and picture are always set, but the profile page opens only when public
        // stats exist.
        if (sender.userEnt.userPublic != null)
        {
            CompileClassTab(sender.userEnt.userPublic.stats.assault, 0);
            CompileClassTab(sender.userEnt.userPublic.stats.sniper, 1);
            CompileClassTab(sender.userEnt.userPublic.stats.medic, 2);
            CompileClassTab(sender.userEnt.userPublic.stats.engineer, 3);

            ProfilePage.SetActive(true);
        }
    }

    /// <summary>
    /// Writes one class's stats into slot classIndex, using the order OnUserPressed passes: 0
    /// assault, 1 sniper, 2 medic, 3 engineer. A null entry is replaced by a new CStats.
    /// </summary>
    public void CompileClassTab(DataEntities.CStats classStats, int classIndex)
    {
        if (classStats == null)
        {
            classStats = new DataEntities.CStats();
        }

        cstat.setBattlesCount(classIndex, classStats.matchCount.ToString());
        cstat.setKillsCount(classIndex, classStats.killCount.ToString());

        // Each ratio is set to 0 when its denominator is 0. For example, 7 wins in 10 matches
        // gives 0.7, and 12 kills over 4 deaths gives 3.
        if (classStats.matchCount == 0)
            cstat.setWinsPercentage(classIndex, 0);
        else
            cstat.setWinsPercentage(classIndex, (float)classStats.winCount / (float)classStats.matchCount);

        if (classStats.deathCount == 0)
            cstat.setKDRatio(classIndex, 0);
        else
            cstat.setKDRatio(classIndex, (float)classStats.killCount / (float)classStats.deathCount);

        // Accuracy is an average of total over count, so 360 over 5 entries gives 72.
        if (classStats.accuracyCount == 0)
            cstat.setAccuracyPercentage(classIndex, 0);
        else
            cstat.setAccuracyPercentage(classIndex, (float)classStats.accuracyTotal / (float)classStats.accuracyCount);
    }


    public void OnBackButtonPressed()
    {
        IZSingleton<PageManager>.Instance.ShowPage("MainMenu");
    }

    public void HideUserProfile()
    {
        ProfilePage.SetActive(false);
    }

    void Update()
    {

    }
}
