/*
 * Fills the end-of-match screen for a free-for-all match. PrintLeaderBoard reads the main player's
 * stats from GameManager.playerManager, reports the score to the platform social leaderboard,
 * picks a victory, defeat or draw outcome, and builds one scoreboard row per entry from
 * PersonPrefab. The persons list is read as already ranked: index 0 is the leader and row numbers
 * follow list order, so it needs at least one entry whenever a GameManager is present. A delayed
 * tween ramps Activation from 0 to 1, and Update copies that value into the winner material every
 * frame. OnOkPressed stops the leaderboard sound and fades out before resetting the game.
 */
using DG.Tweening;
using DG.Tweening.Core;
using FenteVel.Entities;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Firebase.Auth;

public class FFAMatchResultManager : IZSingleton<FFAMatchResultManager>
{
    public GameObject PersonPrefab;
    public List<Person> test;

    //Single Player Data
    public Text Name;

    public Text KillCount, DeathCount, Score;
    public Image KillArrow, DeathArrow;
    public RectTransform ParentScoreboards;
    private List<GameObject> personsItem;
    public Renderer WinnerMat;
    public MeshRenderer Character;
    public Material human, evolved;
    public GameObject VictoryBadge, DefeatBadge, DrawBadge;
    public float x = 0.5f;
    public float y = 0.5f;
    /// <summary>
    /// Overwritten in PrintLeaderBoard according to the main player's class, then applied as the
    /// main texture offset of Character's material.
    /// </summary>
    public float xOffset = 0.5f;
    public float yOffset = 0.5f;
    /// <summary>
    /// Seconds PrintLeaderBoard waits before it starts the one-second Activation ramp.
    /// </summary>
    public float delayActivation = 0.5f;
    /// <summary>
    /// Runs from 0 to 1 under the tween in ActivateLeaderboard. Update writes it to the winner
    /// material's _Slider property every frame, so it stays 0 until that tween starts.
    /// </summary>
    private float Activation = 0;
    /// <summary>
    /// Each row indexes this by (int)PlayerClassType, so it needs one sprite per enum value, in
    /// enum order.
    /// </summary>
    public Sprite[] classIcon;

    /// <summary>
    /// ActivateLeaderboard, WinVoice and LoseVoice are reached only through Invoke by name in
    /// PrintLeaderBoard, so renaming any of them silently stops that call.
    /// </summary>
    private void ActivateLeaderboard()
    {
        DOTween.To(x => Activation = x, 0, 1, 1f);
    }

    private void WinVoice()
    {
        IZSingleton<SoundManager>.Instance.Win();
    }

    private void LoseVoice()
    {
        IZSingleton<SoundManager>.Instance.Lose();
    }

    public void PrintLeaderBoard(List<Person> persons)
    {
        personsItem = new List<GameObject>();
        int counter = 0;

        Invoke("ActivateLeaderboard", delayActivation);

        // Everything below depends on a GameManager being in the scene. Without one, only the
        // scheduled Activation ramp happens, and no text, badge or row is set.
        GameManager instance = FindObjectOfType<GameManager>();
        if (instance != null)
        {
            Name.text = GameManager.playerManager.MainPlayer.username;
           
            
            // The "00" format pads to two digits: 7 kills shows as "07", while 123 stays "123".
            KillCount.text = GameManager.playerManager.MainPlayer.killCount.ToString("00");
            DeathCount.text = GameManager.playerManager.MainPlayer.deathCount.ToString("00");
            Score.text = GameManager.playerManager.MainPlayer.score.ToString();

            // Any exception while choosing the id or reporting the score is swallowed, so the rest
            // of the screen is still filled.
            try
            {
                string achievementString = string.Empty;
                // The id comes from the place and match type pair. Any combination not listed here
                // leaves it empty, and the report is skipped.
                if (IZSingleton<GameManager>.Instance.placeType == PlaceType.INDOOR && IZSingleton<GameManager>.Instance.matchType == MatchType.DEATHMATCH_ELIMINATION)
                {
                    achievementString = "YOUR_LEADERBOARD_ID_INDOOR_ELIMINATION";
                }
                if (IZSingleton<GameManager>.Instance.placeType == PlaceType.OUTDOOR && IZSingleton<GameManager>.Instance.matchType == MatchType.DEATHMATCH_ELIMINATION)
                {
                    achievementString = "YOUR_LEADERBOARD_ID_OUTDOOR_ELIMINATION";
                }

                if (IZSingleton<GameManager>.Instance.placeType == PlaceType.INDOOR && IZSingleton<GameManager>.Instance.matchType == MatchType.DEATHMATCH_RESPAWN)
                {
                    achievementString = "YOUR_LEADERBOARD_ID_INDOOR_RESPAWN";
                }
                if (IZSingleton<GameManager>.Instance.placeType == PlaceType.OUTDOOR && IZSingleton<GameManager>.Instance.matchType == MatchType.DEATHMATCH_RESPAWN)
                {
                    achievementString = "YOUR_LEADERBOARD_ID_OUTDOOR_RESPAWN";
                }



                if (!string.IsNullOrEmpty(achievementString))
                {
                    // The report is sent only for an authenticated local user, and it has no
                    // completion callback.
                    if (Social.localUser.authenticated)
                    {
                        Social.ReportScore(GameManager.playerManager.MainPlayer.score, achievementString, null);
                    }
                }
            }
            catch { }



            // The arrows compare kills with deaths. With 5 kills and 3 deaths, the kill arrow is
            // turned 180 degrees about Y and tinted green, while the death arrow stays unrotated
            // and red. The reverse case swaps both.
            if (GameManager.playerManager.MainPlayer.killCount > GameManager.playerManager.MainPlayer.deathCount)
            {
                KillArrow.rectTransform.localEulerAngles = new Vector3(0, 180, 0);
                KillArrow.color = Color.green;

                DeathArrow.rectTransform.localEulerAngles = new Vector3(0, 0, 0);
                DeathArrow.color = Color.red;
            }
            else if (GameManager.playerManager.MainPlayer.killCount < GameManager.playerManager.MainPlayer.deathCount)
            {
                KillArrow.rectTransform.localEulerAngles = new Vector3(0, 0, 0);
                KillArrow.color = Color.red;

                DeathArrow.rectTransform.localEulerAngles = new Vector3(0, 180, 0);
                DeathArrow.color = Color.green;
            }
            else
            {
                // On a tie, both arrows are hidden rather than tinted.
                KillArrow.gameObject.SetActive(false);
                DeathArrow.gameObject.SetActive(false);
            }

            if (GameManager.playerManager.MainPlayer.team == Team.EVOLVED)
            {
                Character.material = evolved;
            }
            else
            {
                Character.material = human;
            }

            // Each class picks one combination of 0 and 0.5 for the offset. Any other class keeps
            // the current field values.
            if (GameManager.playerManager.MainPlayer.playerClassType == PlayerClassType.NONE)
            {
                xOffset = 0.5f;
                yOffset = 0.5f;
            }

            if (GameManager.playerManager.MainPlayer.playerClassType == PlayerClassType.MEDIC)
            {
                xOffset = 0;
                yOffset = 0;
            }

            if (GameManager.playerManager.MainPlayer.playerClassType == PlayerClassType.ENGINEER)
            {
                xOffset = 0.5f;
                yOffset = 0;
            }

            if (GameManager.playerManager.MainPlayer.playerClassType == PlayerClassType.SNIPER)
            {
                xOffset = 0;
                yOffset = 0.5f;
            }

            // match marks a draw. When it stays false, the outcome depends on whether persons[0]
            // is the main player.
            bool match = false;
            // First person on the leaderboard is not current player, so add a draw condition:
            if (persons[0] != GameManager.playerManager.MainPlayer)
            {
                // In respawn mode, an equal score with the leader is enough for a draw. In
                // elimination, the main player must also have no deaths and the same kill count.
                if (IZSingleton<GameManager>.Instance.matchType == MatchType.DEATHMATCH_RESPAWN)
                {
                    if (persons[0].score == GameManager.playerManager.MainPlayer.score)
                        match = true;
                }
                else
                {
                    if (GameManager.playerManager.MainPlayer.deathCount == 0
                      && persons[0].killCount == GameManager.playerManager.MainPlayer.killCount
                      && persons[0].score == GameManager.playerManager.MainPlayer.score)
                        match = true;
                }

            }
            else
            {
                //Check if other players are equal to current player:
                foreach (Person person in persons)
                {
                    // This comparison is by reference, so the main player's own entry is skipped.
                    // The first other entry that ties ends the loop.
                    if (person != GameManager.playerManager.MainPlayer)
                    {
                        if (IZSingleton<GameManager>.Instance.matchType == MatchType.DEATHMATCH_RESPAWN)
                        {
                            if (person.score == GameManager.playerManager.MainPlayer.score)
                            {
                                match = true;
                                break;
                            }
                        }
                        else
                        {
                            // In elimination, a tie also needs the other player to have no deaths:
                            // for example, 4 kills, 0 deaths and the same score on both sides.
                            if (person.deathCount == 0
                                && person.killCount == GameManager.playerManager.MainPlayer.killCount
                                && person.score == GameManager.playerManager.MainPlayer.score)
                            {
                                match = true;
                                break;
                            }
                        }
                    }
                }
            }

            // Each outcome destroys the badges it does not use, starts a named leaderboard sound
            // event, and schedules a voice line through Invoke after a fixed delay.
            if (match)
            {
                Invoke("LoseVoice", 10.35f);
                IZSingleton<SoundManager>.Instance.PlayeLeaderboardEvent("DrawEvent");
                DrawBadge.SetActive(true);
                Destroy(DefeatBadge);
                Destroy(VictoryBadge);
            }
            else
            {
                // Victory is decided by comparing userID, not by reference, against the first
                // entry.
                if (GameManager.playerManager.MainPlayer.userID == persons[0].userID)
                {
                    Invoke("WinVoice", 10.55f);
                    IZSingleton<SoundManager>.Instance.PlayeLeaderboardEvent("VictoryEvent");
                    VictoryBadge.SetActive(true);
                    Destroy(DefeatBadge);
                    Destroy(DrawBadge);
                }
                else
                {
                    Invoke("LoseVoice", 11.95f);
                    IZSingleton<SoundManager>.Instance.PlayeLeaderboardEvent("DefeatEvent");
                    Destroy(DrawBadge);
                    Destroy(VictoryBadge.gameObject);
                }
            }

            // This runs after the team material is assigned, so the class offset lands on
            // whichever material was chosen above.
            Character.material.SetTextureOffset("_MainTex", new Vector2(xOffset, yOffset));
            //Multiplayer Data
            foreach (var person in persons)
            {
                // Each row is parented under ParentScoreboards, and its local position and
                // rotation are reset to zero right after creation.
                GameObject item = Instantiate(PersonPrefab, ParentScoreboards.transform.localPosition, ParentScoreboards.transform.localRotation, ParentScoreboards);
                item.transform.localPosition = new Vector3(0, 0, 0);
                item.transform.localEulerAngles = new Vector3(0, 0, 0);

                var userItem = item.GetComponent<LeaderboardUser>();
                if (instance != null)
                {
                    if (person.userID == GameManager.playerManager.MainPlayer.userID)
                    {
                        foreach (var highlightitem in userItem.HighLight)
                        {
                            // Multiplying by (1,1,1,0) zeroes alpha but keeps RGB, and then 0.33
                            // is added back. A highlight of (1, 0.5, 0, 1) becomes (1, 0.5, 0,
                            // 0.33) on the main player's row, while other rows end at alpha 0.
                            highlightitem.color *= new Color(1, 1, 1, 0);
                            highlightitem.color += new Color(0, 0, 0, 0.33f);
                        }
                    }
                    else
                    {
                        foreach (var highlightitem in userItem.HighLight)
                        {
                            highlightitem.color *= new Color(1, 1, 1, 0);
                        }
                    }
                }
                userItem.classIcon.sprite = classIcon[(int)person.playerClassType];
                // Rank is the list position plus one, so the first entry reads "01".
                userItem.rank.text = (counter + 1).ToString("00");
                userItem.gamerTag.text = person.username;
                userItem.killCount.text = person.killCount.ToString("00");
                userItem.deathCount.text = person.deathCount.ToString("00");
                userItem.Score.text = person.score.ToString();
                userItem.GetThumbnailImg(person.thumbnail);
                personsItem.Add(item);

                counter++;
            }
        }
    }

    public void OnOkPressed()
    {
        // Stops the leaderboard sound first, then hands ResetManagerIZ.ResetGame to the fade as
        // its callback.
        Debug.LogWarning("[VIT]Requested reset from leaderboard");
        IZSingleton<SoundManager>.Instance.StopLeaderboardEvent();
        IZSingleton<FadeManager>.Instance.FadeOut(() => { ResetManagerIZ.ResetGame(); });
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        WinnerMat.material.SetFloat("_Slider", Activation);
    }
}
