/*
 * Checks the profile screens against database contents written through Session. These cover the
 * own profile with level, country, class stats and blaster icon, and the leaderboard with missing
 * entries and retries. They also cover the nearby list sorted by distance, gallery photo upload,
 * and tab switching. Uid reads the signed-up user's ID from Auth, so it is only valid after
 * Session.SignedUp. Tab tests leave and reopen a tab to check that rows are not duplicated.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ProfileTests
{
    const string Location = "45.0,9.0";
    /// <summary>
    /// A sample image that the gallery flow receives through the --gallery option.
    /// </summary>
    static readonly string Photo = Path.Combine(System.AppContext.BaseDirectory, "data", "no-code.png");

    static string Uid
    {
        get { return Auth.Instance.UserId; }
    }

    [Fact]
    public void OwnProfileShowsPublicDataClassStatsAndTheBlasterIcon()
    {
        Session.SignedUp("ann@x.io", "secret12", "ann", "--location", Location, "--blaster", "Inceptor-7");
        // Experience 250 is expected to show level 2. The assault stats of 4 matches and 1 win
        // give the 25% win rate.
        Session.Run("wait 10", "db usersPublic/" + Uid + "/experience 250", "db usersPublic/" + Uid + "/country \"IT\"",
            "db usersPublic/" + Uid + "/stats/assault {\"matchCount\":4,\"winCount\":1,\"killCount\":10,\"deathCount\":5,\"accuracyCount\":2,\"accuracyTotal\":1}",
            "call UIRoot/MainMenu/ProfileBar ProfileBar.OnProfilePressed", "wait 1");
        const string stats = "UIRoot/ProfilePage/playerStatsManager/";
        Assert.Equal("ann", Session.Text(stats + "playerNameText"));
        Assert.Equal("2", Session.Text(stats + "playerLevelText"));
        Assert.Equal("IT", Session.Text(stats + "playerLocationText"));
        Assert.True(GameObject.Find(stats + "InceptorIcon").GetComponent<Image>().enabled);
        const string classes = "UIRoot/ProfilePage/classStatsManager/";
        // Index 0 holds assault stats. Index 1 shows "-" because ann has none for that class.
        Assert.Equal("4", Session.Text(classes + "battlesCountersTexts0"));
        Assert.Equal("25%", Session.Text(classes + "winsPercentageTexts0"));
        Assert.Equal("-", Session.Text(classes + "battlesCountersTexts1"));

        Session.Run("call UIRoot/ProfilePage UIProfilePage.OnModifyPressed", "wait 1");
        Assert.True(Session.Shown("UIRoot/ProfileSettingsPage"));
    }

    [Fact]
    public void LeaderboardListsTheTopEntriesSkippingMissingOnesAndOpensAUsersStats()
    {
        Session.SignedUp("ann@x.io", "secret12", "ann");
        // leaderboard/1 is left missing, so the list must skip it and show bob then carl.
        Session.Run("db usersPublic/u2 {\"username\":\"bob\",\"experience\":250,\"stats\":{\"sniper\":{\"matchCount\":7}}}",
            "db leaderboard/0 {\"userId\":\"u2\",\"username\":\"bob\",\"score\":10}", "db leaderboard/2 {\"userId\":\"u3\",\"username\":\"carl\",\"score\":5}",
            "call UIRoot/MainMenu/LeaderboardTabButton Button.onClick.Invoke", "wait 5");
        Text[] names = GameObject.Find("UIRoot/MainMenu/LeaderboardTab/Container").GetComponentsInChildren<Text>().Where(t => t.name == "userNameField").ToArray();
        Assert.Equal(new[] { "bob", "carl" }, names.Select(t => t.text));

        Session.Run("call UIRoot/MainMenu/LeaderboardTab/Container/UserRecapPrefab(Clone)/btn Button.onClick.Invoke");
        Assert.Equal("bob", Session.Text("UIRoot/MainMenu/LeaderboardTab/pstat/playerNameText"));
        // Bob's sniper matchCount of 7 appears at index 1, the column that showed "-" for ann.
        Assert.Equal("7", Session.Text("UIRoot/MainMenu/LeaderboardTab/cstat/battlesCountersTexts1"));

        // Leaving the tab clears its rows: opened again, each entry shows once.
        string log = Session.Run("call UIRoot/MainMenu/FightTabButton Button.onClick.Invoke", "wait 1",
            "call UIRoot/MainMenu/LeaderboardTabButton Button.onClick.Invoke", "wait 5");
        Assert.DoesNotContain("Exception", log);
        names = GameObject.Find("UIRoot/MainMenu/LeaderboardTab/Container").GetComponentsInChildren<Text>().Where(t => t.name == "userNameField").ToArray();
        Assert.Equal(new[] { "bob", "carl" }, names.Select(t => t.text));
    }

    [Fact]
    public void ALeaderboardEntryMissingForItsFirstTwoReadsIsFoundByTheLastRetry()
    {
        Session.SignedUp("ann@x.io", "secret12", "ann");
        Session.Run("db leaderboard/0 {\"userId\":\"u2\",\"username\":\"bob\",\"score\":10}", "db leaderboard/2 {\"userId\":\"u3\",\"username\":\"carl\",\"score\":5}",
            "call UIRoot/MainMenu/LeaderboardTabButton Button.onClick.Invoke", "wait 0.3");
        // leaderboard/1 comes after its first two reads failed: the last retry finds it.
        Session.Run("db leaderboard/1 {\"userId\":\"u4\",\"username\":\"dan\",\"score\":7}", "wait 5");
        Text[] names = GameObject.Find("UIRoot/MainMenu/LeaderboardTab/Container").GetComponentsInChildren<Text>().Where(t => t.name == "userNameField").ToArray();
        // Rows keep leaderboard index order, so dan comes between bob and carl.
        Assert.Equal(new[] { "bob", "dan", "carl" }, names.Select(t => t.text));
    }

    [Fact]
    public void NearbyTabListsTheUsersWithinTheRadiusNearestFirst()
    {
        Session.SignedUp("ann@x.io", "secret12", "ann", "--location", Location);
        // Written farthest first, so insertion order is not distance order. 46.0 is about 111 km
        // away and is left out. 45.005 is about 0.56 km, and 45.001 is about 0.11 km, which shows
        // as "0.1 KM".
        Session.Run("db usersPrivate/far {\"lastLocation\":{\"latitude\":46.0,\"longitude\":9.0}}", "db usersPublic/far {\"username\":\"far\"}",
            "db usersPrivate/u3 {\"lastLocation\":{\"latitude\":45.005,\"longitude\":9.0}}", "db usersPublic/u3 {\"username\":\"carl\"}",
            "db usersPrivate/u2 {\"lastLocation\":{\"latitude\":45.001,\"longitude\":9.0}}", "db usersPublic/u2 {\"username\":\"bob\"}",
            "call UIRoot/MainMenu/NearbyTabButton Button.onClick.Invoke", "wait 5");
        // NearbyUsers values sort u2 before u3, nearest first.
        Assert.Equal(new[] { "u2", "u3" }, GlobalGameManager.NearbyUsers.OrderBy(u => u.Value).Select(u => u.Key));
        Text[] rows = GameObject.Find("UIRoot/MainMenu/NearbyTab/Container").GetComponentsInChildren<Text>();
        Assert.Contains(rows, t => t.name == "distanceField" && t.text == "0.1 KM");
        Assert.DoesNotContain(rows, t => t.text == "far");

        Session.Run("call UIRoot/MainMenu/NearbyTab/Container/UserRecapPrefab(Clone)/btn Button.onClick.Invoke");
        // Either listed user's stats may open from the first matching button.
        Assert.Contains(Session.Text("UIRoot/MainMenu/NearbyTab/pstat/playerNameText"), new[] { "bob", "carl" });

        string log = Session.Run("call UIRoot/MainMenu/FightTabButton Button.onClick.Invoke", "wait 1",
            "call UIRoot/MainMenu/NearbyTabButton Button.onClick.Invoke", "wait 5");
        Assert.DoesNotContain("Exception", log);
        rows = GameObject.Find("UIRoot/MainMenu/NearbyTab/Container").GetComponentsInChildren<Text>();
        Assert.Equal(2, rows.Count(t => t.name == "distanceField"));
    }

    [Fact]
    public void PhotoFromTheGalleryIsCroppedScaledUploadedAndShown()
    {
        Session.SignedUp("ann@x.io", "secret12", "ann", "--gallery", Photo);
        // With --gallery given, the gallery button opens the crop page with the sample photo.
        Session.Run("call PageManager PageManager.ShowPage ProfilePictureSelectionPage", "wait 1",
            "call UIRoot/ProfilePictureSelectionPage UIProfilePictureSelectionPage.OnGalleryButtonPressed", "wait 1");
        Assert.True(Session.Shown("UIRoot/CropImagePage"));
        Session.Run("call UIRoot/CropImagePage UICropImagePage.OnCropButtonPressed", "wait 0.5", "call UIRoot/CropImagePage UICropImagePage.OnUploadPressed", "wait 2");

        // The uploaded thumbnail's URL is a file URI, so the stored image can be read back from
        // disk.
        string url = (string)Session.Database()["usersPublic"][Uid]["thumbnail"];
        Texture2D stored = new Texture2D(2, 2);
        stored.LoadImage(File.ReadAllBytes(new System.Uri(url).LocalPath));
        Assert.Equal(256, stored.width);
        Assert.Equal(256, stored.height);
        Assert.Equal(url, Auth.Instance.ProfilePicture.ToString());
        Assert.True(Session.Shown("UIRoot/ProfileSettingsPage"));

        // After a restart, the profile bar loads the stored 256-pixel picture.
        Session.Restart();
        Session.Run("wait 25");
        Assert.Equal(256, GameObject.Find("UIRoot/MainMenu/ProfileBar/UserImg").GetComponent<Image>().sprite.texture.width);
    }

    [Fact]
    public void GalleryPickWithoutAPictureIsCancelledAndTheCameraGoesToTheTakePicturePage()
    {
        // No --gallery photo here, so the gallery pick is cancelled and the selection page stays.
        Session.SignedUp("ann@x.io", "secret12", "ann");
        Session.Run("call PageManager PageManager.ShowPage ProfilePictureSelectionPage", "wait 1",
            "call UIRoot/ProfilePictureSelectionPage UIProfilePictureSelectionPage.OnGalleryButtonPressed", "wait 1");
        Assert.True(Session.Shown("UIRoot/ProfilePictureSelectionPage"));
        Session.Run("call UIRoot/ProfilePictureSelectionPage UIProfilePictureSelectionPage.OnTakePictureButtonPressed", "wait 1");
        Assert.True(Session.Shown("UIRoot/TakePicturePage"));
    }

    [Fact]
    public void TabButtonsSwitchTabsAndTheHighlightFollows()
    {
        Session.SignedUp("ann@x.io", "secret12", "ann");
        Assert.True(Session.Shown("UIRoot/MainMenu/FightTab"));
        Session.Run("call UIRoot/MainMenu/LeaderboardTabButton Button.onClick.Invoke", "wait 1");
        Assert.False(Session.Shown("UIRoot/MainMenu/FightTab"));
        Assert.True(Session.Shown("UIRoot/MainMenu/LeaderboardTab"));
        // The highlight label follows the tab that is open.
        Assert.Equal("LEADERBOARD", Session.Text("UIRoot/MainMenu/LeaderboardTabButton/highlight/Text"));
    }
}
