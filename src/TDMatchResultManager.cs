/*
 * Builds the end-of-match team scoreboards and picks the result shown to the local player.
 * PrintTDLeaderBoard zeroes the team totals and calls PrintLeaderBoard once per team, which spawns
 * rows and adds each person's score and alive state to those totals. It then compares the totals
 * to keep one of the three badges, schedule a voice line and start a leaderboard sound event.
 * PrintLeaderBoard also reports the main player's score to the Social leaderboard matching the
 * place and match type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FenteVel.Entities;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.SceneManagement;


public class TDMatchResultManager : IZSingleton<TDMatchResultManager> {

	public GameObject HumanPrefabs;
	public GameObject EvolvedPrefab;
	public List<Person> Humans;
	public List<Person> Evolved;

	public RectTransform HumanScoreBoard;
	public RectTransform EvolvedScoreBoard;

	List<GameObject> humansPersonsItem;

	List<GameObject> evolvedPersonsItem;

	/// <summary>
	/// Totals are filled by PrintLeaderBoard and read by PrintTDLeaderBoard, so they must be zeroed
	/// before each pair of calls.
	/// </summary>
	int ScoreHuman = 0;
	int ScoreEvolved = 0;

	int aliveHuman = 0;
	int aliveEvolved = 0;

	public Text HumanKillCount;
	public Text shkc;

	public Text EvolvedKillCount;
	public Text sekc;

	public Sprite[] classIcon;

	static Action bdg;


	private void Start() {
	}

	/// <summary>
	/// WinVoice and LoseVoice are called by name through Invoke, so renaming either one fails only
	/// at run time.
	/// </summary>
	void WinVoice() {
		SoundManager.Instance.Win();


	}

	void LoseVoice() {
		SoundManager.Instance.Lose();


	}



	public GameObject victoryBadge, defeatBadge, drawBadge;

	public void PrintTDLeaderBoard(List<Person> humans, List<Person> evolved) {
		aliveHuman = 0;
		aliveEvolved = 0;
		ScoreEvolved = 0;
		ScoreHuman = 0;
		PrintLeaderBoard(humans, HumanScoreBoard, ref humansPersonsItem, HumanPrefabs);
		PrintLeaderBoard(evolved, EvolvedScoreBoard, ref evolvedPersonsItem, EvolvedPrefab);
		
		// In elimination, survivors decide first and score only breaks a tie in survivors. With 2
		// and 2 alive and scores of 30 human against 45 evolved, evolved win, so a HUMAN main
		// player loses the victory and draw badges and hears LoseVoice after 11.95 s.
		if (GameManager.Instance.matchType == MatchType.TEAM_DEATHMATCH_ELIMINATION) {
			if (aliveEvolved > aliveHuman) {
				// Each branch destroys the two badges that do not apply to the main player's team;
				// a main player on neither team keeps all three and gets no sound.
				if (GameManager.playerManager.MainPlayer.team == Team.HUMAN) {
					Destroy(victoryBadge);
					Destroy(drawBadge);
					Invoke("LoseVoice", 11.95f);
					SoundManager.Instance.PlayeLeaderboardEvent("DefeatEvent");

				} else if (GameManager.playerManager.MainPlayer.team == Team.EVOLVED) {
					Destroy(defeatBadge);
					Destroy(drawBadge);
					Invoke("WinVoice", 10.55f);
					SoundManager.Instance.PlayeLeaderboardEvent("VictoryEvent");

				}
			} else if (aliveHuman > aliveEvolved) {
				if (GameManager.playerManager.MainPlayer.team == Team.HUMAN) {
					Destroy(defeatBadge);
					Destroy(drawBadge);
					Invoke("WinVoice", 10.55f);
					SoundManager.Instance.PlayeLeaderboardEvent("VictoryEvent");

				} else if (GameManager.playerManager.MainPlayer.team == Team.EVOLVED) {
					Destroy(victoryBadge);
					Destroy(drawBadge);
					Invoke("LoseVoice", 11.95f);
					SoundManager.Instance.PlayeLeaderboardEvent("DefeatEvent");

				}
			} else if (ScoreEvolved > ScoreHuman) {
				if (GameManager.playerManager.MainPlayer.team == Team.HUMAN) {
					Destroy(victoryBadge);
					Destroy(drawBadge);
					Invoke("LoseVoice", 11.95f);
					SoundManager.Instance.PlayeLeaderboardEvent("DefeatEvent");

				} else if (GameManager.playerManager.MainPlayer.team == Team.EVOLVED) {
					Destroy(defeatBadge);
					Destroy(drawBadge);
					Invoke("WinVoice", 10.55f);
					SoundManager.Instance.PlayeLeaderboardEvent("VictoryEvent");

				}
			} else if (ScoreHuman > ScoreEvolved) {
				if (GameManager.playerManager.MainPlayer.team == Team.HUMAN) {
					Destroy(defeatBadge);
					Destroy(drawBadge);
					Invoke("WinVoice", 10.55f);
					SoundManager.Instance.PlayeLeaderboardEvent("VictoryEvent");

				} else if (GameManager.playerManager.MainPlayer.team == Team.EVOLVED) {
					Destroy(victoryBadge);
					Destroy(drawBadge);
					Invoke("LoseVoice", 11.95f);
					SoundManager.Instance.PlayeLeaderboardEvent("DefeatEvent");

				}
			} else {
				Destroy(victoryBadge);
				Destroy(defeatBadge);
				Invoke("LoseVoice", 10.35f);
				SoundManager.Instance.PlayeLeaderboardEvent("DrawEvent");

			}
		} else {
			if (ScoreEvolved > ScoreHuman) {
				if (GameManager.playerManager.MainPlayer.team == Team.HUMAN) {
					Destroy(victoryBadge);
					Destroy(drawBadge);
					Invoke("LoseVoice", 11.95f);
					SoundManager.Instance.PlayeLeaderboardEvent("DefeatEvent");

				} else if (GameManager.playerManager.MainPlayer.team == Team.EVOLVED) {
					Destroy(defeatBadge);
					Destroy(drawBadge);
					Invoke("WinVoice", 10.55f);
					SoundManager.Instance.PlayeLeaderboardEvent("VictoryEvent");

				}
			} else if (ScoreHuman > ScoreEvolved) {
				if (GameManager.playerManager.MainPlayer.team == Team.HUMAN) {
					Destroy(defeatBadge);
					Destroy(drawBadge);
					Invoke("WinVoice", 10.55f);
					SoundManager.Instance.PlayeLeaderboardEvent("VictoryEvent");

				} else if (GameManager.playerManager.MainPlayer.team == Team.EVOLVED) {
					Destroy(victoryBadge);
					Destroy(drawBadge);
					Invoke("LoseVoice", 11.95f);
					SoundManager.Instance.PlayeLeaderboardEvent("DefeatEvent");

				}
			} else {
				Destroy(victoryBadge);
				Destroy(defeatBadge);
				Invoke("LoseVoice", 10.35f);
				SoundManager.Instance.PlayeLeaderboardEvent("DrawEvent");

			}

		}
		// The kill count labels show summed team scores, and shkc and sekc copy the same strings.
		HumanKillCount.text = ScoreHuman.ToString();
		shkc.text = HumanKillCount.text;
		EvolvedKillCount.text = ScoreEvolved.ToString();
		sekc.text = EvolvedKillCount.text;
	}

	/// <summary>
	/// Spawns one row per person, ranked in list order. Each person's score and alive state go to
	/// the team totals by the person's own team field, not by the list it came from.
	/// </summary>
	public void PrintLeaderBoard(List<Person> persons, Transform ParentScoreboards, ref List<GameObject> personsItem, GameObject PersonPrefab) {
		personsItem = new List<GameObject>();

		int number = 0;

		GameManager gm = FindObjectOfType<GameManager>();

		// Reporting failures are swallowed so they cannot stop the board from being built. This
		// block covers the team deathmatch IDs, and id stays empty for other modes.
		try {
			string id = string.Empty;
			if (GameManager.Instance.placeType == PlaceType.INDOOR && GameManager.Instance.matchType == MatchType.TEAM_DEATHMATCH_ELIMINATION) {
				id = "LEADERBOARD_ID_INDOOR_TDM_ELIM";
			}
			if (GameManager.Instance.placeType == PlaceType.OUTDOOR && GameManager.Instance.matchType == MatchType.TEAM_DEATHMATCH_ELIMINATION) {
				id = "LEADERBOARD_ID_OUTDOOR_TDM_ELIM";
			}
			if (GameManager.Instance.placeType == PlaceType.INDOOR && GameManager.Instance.matchType == MatchType.TEAM_DEATHMATCH_RESPAWN) {
				id = "LEADERBOARD_ID_INDOOR_TDM";
			}
			if (GameManager.Instance.placeType == PlaceType.OUTDOOR && GameManager.Instance.matchType == MatchType.TEAM_DEATHMATCH_RESPAWN) {
				id = "LEADERBOARD_ID_OUTDOOR_TDM";
			}
			if (string.IsNullOrEmpty(id) == false) {
				if (Social.localUser.authenticated) {
					// Reports the main player's own score, not a team total.
					Social.ReportScore(GameManager.playerManager.MainPlayer.score, id, null);
				}
			}
		} catch { }
	
		

		// Without a GameManager in the scene, no rows are built and the totals stay unchanged.
		if (gm == null) {
			return;
		}

		foreach (Person p in persons) {
			GameObject userscoreboard = Instantiate(PersonPrefab, ParentScoreboards.localPosition, ParentScoreboards.localRotation, ParentScoreboards);
			userscoreboard.transform.localPosition = new Vector3(0, 0, 0);
			userscoreboard.transform.localEulerAngles = new Vector3(0, 0, 0);
			LeaderboardUser userScore = userscoreboard.GetComponent<LeaderboardUser>();

			if (gm != null) {
				if (p.userID == GameManager.playerManager.MainPlayer.userID) {
					// Multiplying by (1,1,1,0) zeroes alpha and keeps RGB, then the main player's
					// row gets 0.33 alpha. For example, (0.2,0.5,1,1) becomes (0.2,0.5,1,0.33),
					// while other rows become fully transparent.
					foreach (Image one in userScore.HighLight) {
						one.color *= new Color(1f, 1f, 1f, 0f);
						one.color += new Color(0f, 0f, 0f, 0.33f);
					}
				} else {
					foreach (Image one in userScore.HighLight) {
						one.color *= new Color(1f, 1f, 1f, 0f);

					}
				}
			}

			// The class enum value is the index, so classIcon needs an entry for every class value
			// or this throws.
			userScore.classIcon.sprite = classIcon[(int)p.playerClassType];

			// "00" pads to two digits: index 0 shows rank 01, 7 kills shows 07, and 123 stays 123.
			userScore.rank.text = (number + 1).ToString("00");
			userScore.gamerTag.text = p.username;
			userScore.killCount.text = p.killCount.ToString("00");
			userScore.deathCount.text = p.deathCount.ToString("00");
			userScore.Score.text = p.score.ToString();
			userScore.GetThumbnailImg(p.thumbnail);
			if (p.team == Team.HUMAN) {
				ScoreHuman += p.score;
				// Only health above zero counts as alive for the elimination comparison.
				if (p.GetHealth() > 0) {
					aliveHuman += 1;
				}
			}
			if (p.team == Team.EVOLVED) {
				ScoreEvolved += p.score;
				if (p.GetHealth() > 0) {
					aliveEvolved += 1;
				}
			}
			personsItem.Add(userscoreboard);
			number++;
		}
		// Same reporting for the plain deathmatch IDs.
		try {
			string id = string.Empty;
			if (GameManager.Instance.placeType == PlaceType.INDOOR && GameManager.Instance.matchType == MatchType.DEATHMATCH_ELIMINATION) {
				id = "LEADERBOARD_ID_INDOOR_DM_ELIM";
			}
			if (GameManager.Instance.placeType == PlaceType.OUTDOOR && GameManager.Instance.matchType == MatchType.DEATHMATCH_ELIMINATION) {
				id = "LEADERBOARD_ID_OUTDOOR_DM_ELIM";
			}
			if (GameManager.Instance.placeType == PlaceType.INDOOR && GameManager.Instance.matchType == MatchType.DEATHMATCH_RESPAWN) {
				id = "LEADERBOARD_ID_INDOOR_DM";
			}
			if (GameManager.Instance.placeType == PlaceType.OUTDOOR && GameManager.Instance.matchType == MatchType.DEATHMATCH_RESPAWN) {
				id = "LEADERBOARD_ID_OUTDOOR_DM";
			}
			if (string.IsNullOrEmpty(id) == false) {
				if (Social.localUser.authenticated) {
					Social.ReportScore(GameManager.playerManager.MainPlayer.score, id, null);
				}
			}
		} catch { }

	}

	public void OnOkPressed() {
		Debug.LogWarning("[VIT]Requested reset from leaderboard");
		SoundManager.Instance.StopLeaderboardEvent();
		// FadeManager receives ResetManagerIZ.ResetGame and a one-second duration.
		FadeManager.Instance.FadeOut(ResetManagerIZ.ResetGame, 1.0f);
	}

	// Update is called once per frame
	void Update () {
		
	}
}
