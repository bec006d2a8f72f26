/*
 * Shows nearby users in a tab. Enabling sends the player's location to QuickMatchDataConnection,
 * and a coroutine waits until GlobalGameManager.NearbyUsers has entries and this tab is current.
 * It then loads up to 64 users one by one into pooled UsersRecap rows with their distances, and
 * downloads non-tactical pictures last. Disabling stops the coroutine and destroys the rows and
 * downloaded textures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


public class UINearbyUsers : Tab
{
    public RectTransform Container;
    public GameObject UserRecapPrefab;
    public GameObject ProfilePage;
    public PlayerStatsPanelManager pstat;
    public ClassStatsPanelManager cstat;
    public GameObject loading;
    bool fillnearby;
    bool finished;
    Coroutine fillingNearby;
    public Sprite defaultImage;
    List<GameObject> nearbyObj = new List<GameObject>();
    /// <summary>
    /// Gate for the load loop: it is false while a LoadUserEnt request is out, and either callback
    /// sets it back to true.
    /// </summary>
    bool LoadingNewUser = true;
    /// <summary>
    /// Maps each class slot index to a stats name, in the same order OnUserPressed passes to
    /// CompileClassTab.
    /// </summary>
    public Dictionary<int, string> classDictionary = new Dictionary<int, string>() { { 0, "assault" }, { 1, "sniper" }, { 2, "medic" }, { 3, "engineer" } };

    void Start()
    {

    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Sends the current player location before the coroutine starts waiting for NearbyUsers.
        IZSingleton<QuickMatchDataConnection>.Instance.SetNearbyUid(IZSingleton<LocationManager>.Instance.playerLocation, 1f);
        FillNearby();
        loading.SetActive(true);
        if (fillingNearby != null)
        {
            StopCoroutine(fillingNearby);
        }
        fillingNearby = StartCoroutine(PopulateNearby());
        fillnearby = false;
    }

    protected override void OnDisable()
    {
        if (fillingNearby != null)
        {
            StopCoroutine(fillingNearby);
        }
        foreach (GameObject obj in nearbyObj)
        {
            UsersRecap userRecap = obj.GetComponent<UsersRecap>();
            // Only downloaded pictures are destroyed; rows with the default sprite and tactical
            // rows are left alone.
            if (userRecap != null && !userRecap.isTactical && userRecap.UserImage.sprite != defaultImage)
            {
                Destroy(userRecap.UserImage.sprite.texture);

            }
            Destroy(obj);
        }
        nearbyObj.Clear();


    }
    public void FillNearby()
    {
        LoadingNewUser = true;
        fillnearby = true;
    }

    public void OnUserPressed(UsersRecap sender)
    {
        pstat.setPlayerName(sender.userEnt.name);
        pstat.setPlayerLevel(sender.userEnt.exp);
        pstat.setPlayerXPText(sender.userEnt.exp);
        pstat.setProfileImage(sender.UserImage.sprite);
        // Tactical users get all four class slots filled from empty CStats, while other users use
        // their public stats.
        if (sender.userEnt.isTacticalUser)
        {
            CompileClassTab(null, 0);
            CompileClassTab(null, 1);
            CompileClassTab(null, 2);
            CompileClassTab(null, 3);
        }
        else
        {
            CompileClassTab(sender.userEnt.userPublic.stats.assault, 0);
            CompileClassTab(sender.userEnt.userPublic.stats.sniper, 1);
            CompileClassTab(sender.userEnt.userPublic.stats.medic, 2);
            CompileClassTab(sender.userEnt.userPublic.stats.engineer, 3);
        }

        ProfilePage.SetActive(true);
    }

    /// <summary>
    /// Fills class slot classIndex. Each ratio is 0 when its denominator is 0; for example, 3 wins
    /// in 4 matches gives 0.75.
    /// </summary>
    public void CompileClassTab(DataEntities.CStats classStats, int classIndex)
    {
        if (classStats == null)
        {
            classStats = new DataEntities.CStats();
        }

        cstat.setBattlesCount(classIndex, classStats.matchCount.ToString());
        cstat.setKillsCount(classIndex, classStats.killCount.ToString());

        if (classStats.matchCount == 0)
            cstat.setWinsPercentage(classIndex, 0);
        else
            cstat.setWinsPercentage(classIndex, (float)classStats.winCount / (float)classStats.matchCount);

        if (classStats.deathCount == 0)
            cstat.setKDRatio(classIndex, 0);
        else
            cstat.setKDRatio(classIndex, (float)classStats.killCount / (float)classStats.deathCount);

        if (classStats.accuracyCount == 0)
            cstat.setAccuracyPercentage(classIndex, 0);
        else
            cstat.setAccuracyPercentage(classIndex, (float)classStats.accuracyTotal / (float)classStats.accuracyCount);
    }
    void OnMainProfilePressed()
    {
        IZSingleton<PageManager>.Instance.ShowPage("ProfilePage");
    }

    public void HideUserProfile()
    {
        ProfilePage.SetActive(false);
    }

    IEnumerator PopulateNearby()
    {
        // Polls every 0.25 s until the nearby list is non-null and non-empty and this tab is
        // current, so an empty result keeps the coroutine waiting.
        do
        {
            yield return new WaitForSeconds(0.25f);
        } while (GlobalGameManager.NearbyUsers == null || GlobalGameManager.NearbyUsers.Count <= 0 || mTabManager.currentTab != this);
        yield return new WaitForSeconds(0.25f);
        nearbyObj = new List<GameObject>();

        // Takes a snapshot list in which each pair holds a user id key and a distance value.
        List<KeyValuePair<string, float>> usersList = GlobalGameManager.NearbyUsers.ToList();
        int nearbyCount = usersList.Count;
        int Index = 0;

        // At most 64 rows are built. With 100 nearby users, indices 0 to 63 load and the rest are
        // ignored.
        while (Index < nearbyCount && Index < 64)
        {
            UsersRecap userComp = null;
            UserEnt tempEnt = null;
            // While a load is pending the loop waits 0.33 s and checks again. A new load starts
            // only after a callback has set the flag.
            if (!LoadingNewUser)
            {
                yield return new WaitForSeconds(0.33f);
            }
            if (LoadingNewUser)
            {
                LoadingNewUser = false;
                StartCoroutine(IZSingleton<QuickMatchDataConnection>.Instance.LoadUserEnt(usersList[Index].Key,
                (UserEnt x) =>
                {
                    GameObject PoolObject;

                    // Rows are matched by position: an existing pooled object is re-enabled,
                    // otherwise a new one is created under Container.
                    if (nearbyObj.Count <= Index)
                    {
                        PoolObject = Instantiate(UserRecapPrefab, Container);
                    }
                    else
                    {
                        PoolObject = nearbyObj[Index];
                        PoolObject.SetActive(true);
                    }

                    userComp = PoolObject.GetComponent<UsersRecap>();
                    tempEnt = x;
                    tempEnt.dist = usersList[Index].Value;

                    if (userComp != null)
                    {
                        if (tempEnt != null)
                        {
                            // Tactical and regular users go through different InitUsersRecap
                            // calls; regular users pass false as the second argument.
                            if (tempEnt.isTacticalUser)
                            {
                                userComp.InitUsersRecap(tempEnt);
                            }
                            else
                                userComp.InitUsersRecap(tempEnt, false);

                        }



                        userComp.btn.onClick.RemoveAllListeners();
                        userComp.btn.onClick.AddListener(() => { OnUserPressed(userComp); });


                    }


                    if (nearbyObj.Count <= Index)
                    {
                        nearbyObj.Add(PoolObject);
                    }
                    loading.SetActive(false);
                    // Index advances inside the callback, so the loop condition sees the change
                    // only after the load finishes.
                    Index++;

                    LoadingNewUser = true;

                },
                () =>
                {
                    // A failed load skips that user without making a row.
                    Index++;

                    LoadingNewUser = true;
                }
                ));
            }

            yield return new WaitForSeconds(0.25f);
        }

        // Pictures are fetched one at a time after the loop ends. Rows with no URL keep their
        // sprite.
        foreach (GameObject obj in nearbyObj)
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
    public void OnBackButtonPressed()
    {
        IZSingleton<PageManager>.Instance.ShowPage("MainMenu");
    }

    void Update()
    {

    }
}
