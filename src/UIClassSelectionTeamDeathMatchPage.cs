/*
 * Class and team picker for the team match lobby. It repeats the class-overlay tweening and
 * countdown label of the free-for-all picker and adds a team slider with two labels: the selected
 * team's label is white and the other is dimmed. The team is read from GameManager when the page
 * is enabled and written back through ChangeTeam when the slider moves. Confirm and back send the
 * player to the team leaderboard or the main menu.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UIClassSelectionTeamDeathMatchPage : UIPage
{
	public UILabel evolved;

	public UILabel human;

	public UISlider teamSlider;

	/// <summary>
	/// Uses the same slot order as the handlers below (0 sniper, 1 engineer, 2 assault, 3 medic),
	/// and each slot needs a TweenAlpha and a UISprite.
	/// </summary>
	public GameObject[] selectedOverlays = new GameObject[4];

	[SerializeField]
	private UILabel countDownLabel;

	[SerializeField]
	private string countDownLabelBeforeCounter;

	[SerializeField]
	private string countDownLabelAfterCounter;

	protected override void OnEnable()
	{
		base.OnEnable();
		// Recolors the labels from the stored team each time the page opens, so the highlight
		// matches GameManager even if the slider was never touched.
		if (IZSingleton<GameManager>.Instance.selectedTeam == Team.EVOLVED)
		{
			evolved.color = Color.white;
			// The dim color is RGB 74, 88, 122 scaled to the 0–1 range that Color expects. The
			// same value is repeated in SwitchTeam.
			human.color = new Color(74f / 255f, 88f / 255f, 122f / 255f);
		}
		else
		{
			human.color = Color.white;
			evolved.color = new Color(74f / 255f, 88f / 255f, 122f / 255f);
		}
	}

	public void OnConfirmationButtonPressed()
	{
		ShowPage("TeamDeathMatchLeaderBoardPage", Global.FPSQuickMatchSceneName);
	}

	public void SwitchTeam()
	{
		// Only a slider value of exactly 0 counts as human. Any other position, including partway
		// along the slider, selects evolved.
		if (teamSlider.value == 0f)
		{
			// Team changes go through ChangeTeam rather than a field write. The class handlers, by
			// contrast, assign selectedClassType directly.
			IZSingleton<GameManager>.Instance.ChangeTeam(Team.HUMAN);
			human.color = Color.white;
			evolved.color = new Color(74f / 255f, 88f / 255f, 122f / 255f);
		}
		else
		{
			IZSingleton<GameManager>.Instance.ChangeTeam(Team.EVOLVED);
			evolved.color = Color.white;
			human.color = new Color(74f / 255f, 88f / 255f, 122f / 255f);
		}
	}

	public void OnSniperPressed()
	{
		IZSingleton<GameManager>.Instance.selectedClassType = PlayerClassType.SNIPER;
		// Every overlay is retuned, so the previous pick stops pulsing when a new class is chosen.
		for (int i = 0; i < 4; i++)
		{
			if (i == 0)
			{
				// Sniper pulses from 0.85 toward 0.25. The other selected cards use 0.25 toward
				// 0.85.
				selectedOverlays[i].GetComponent<TweenAlpha>().from = 0.85f;
				selectedOverlays[i].GetComponent<TweenAlpha>().to = 0.25f;
				selectedOverlays[i].GetComponent<TweenAlpha>().duration = 1f;
				selectedOverlays[i].GetComponent<TweenAlpha>().style = UITweener.Style.PingPong;
				selectedOverlays[i].GetComponent<TweenAlpha>().Play();
			}
			else
			{
				// Fading from the sprite's live alpha avoids a visible jump on a card that is
				// already partly faded.
				selectedOverlays[i].GetComponent<TweenAlpha>().from = selectedOverlays[i].GetComponent<UISprite>().color.a;
				selectedOverlays[i].GetComponent<TweenAlpha>().to = 0f;
				selectedOverlays[i].GetComponent<TweenAlpha>().duration = 0.5f;
				selectedOverlays[i].GetComponent<TweenAlpha>().style = UITweener.Style.Once;
				selectedOverlays[i].GetComponent<TweenAlpha>().Play();
			}
		}
	}

	public void OnEngineerPressed()
	{
		IZSingleton<GameManager>.Instance.selectedClassType = PlayerClassType.ENGINEER;
		for (int i = 0; i < 4; i++)
		{
			if (i == 1)
			{
				selectedOverlays[i].GetComponent<TweenAlpha>().from = 0.25f;
				selectedOverlays[i].GetComponent<TweenAlpha>().to = 0.85f;
				selectedOverlays[i].GetComponent<TweenAlpha>().duration = 1f;
				selectedOverlays[i].GetComponent<TweenAlpha>().style = UITweener.Style.PingPong;
				selectedOverlays[i].GetComponent<TweenAlpha>().Play();
			}
			else
			{
				selectedOverlays[i].GetComponent<TweenAlpha>().from = selectedOverlays[i].GetComponent<UISprite>().color.a;
				selectedOverlays[i].GetComponent<TweenAlpha>().to = 0f;
				selectedOverlays[i].GetComponent<TweenAlpha>().style = UITweener.Style.Once;
				selectedOverlays[i].GetComponent<TweenAlpha>().duration = 0.5f;
				selectedOverlays[i].GetComponent<TweenAlpha>().Play();
			}
		}
	}

	public void OnAssaultPressed()
	{
		IZSingleton<GameManager>.Instance.selectedClassType = PlayerClassType.ASSAULT;
		for (int i = 0; i < 4; i++)
		{
			if (i == 2)
			{
				selectedOverlays[i].GetComponent<TweenAlpha>().from = 0.25f;
				selectedOverlays[i].GetComponent<TweenAlpha>().to = 0.85f;
				selectedOverlays[i].GetComponent<TweenAlpha>().duration = 1f;
				selectedOverlays[i].GetComponent<TweenAlpha>().style = UITweener.Style.PingPong;
				selectedOverlays[i].GetComponent<TweenAlpha>().Play();
			}
			else
			{
				selectedOverlays[i].GetComponent<TweenAlpha>().from = selectedOverlays[i].GetComponent<UISprite>().color.a;
				selectedOverlays[i].GetComponent<TweenAlpha>().to = 0f;
				selectedOverlays[i].GetComponent<TweenAlpha>().style = UITweener.Style.Once;
				selectedOverlays[i].GetComponent<TweenAlpha>().duration = 0.5f;
				selectedOverlays[i].GetComponent<TweenAlpha>().Play();
			}
		}
	}

	public void OnMedicPressed()
	{
		IZSingleton<GameManager>.Instance.selectedClassType = PlayerClassType.MEDIC;
		for (int i = 0; i < 4; i++)
		{
			if (i == 3)
			{
				selectedOverlays[i].GetComponent<TweenAlpha>().from = 0.25f;
				selectedOverlays[i].GetComponent<TweenAlpha>().to = 0.85f;
				selectedOverlays[i].GetComponent<TweenAlpha>().duration = 1f;
				selectedOverlays[i].GetComponent<TweenAlpha>().style = UITweener.Style.PingPong;
				selectedOverlays[i].GetComponent<TweenAlpha>().Play();
			}
			else
			{
				selectedOverlays[i].GetComponent<TweenAlpha>().style = UITweener.Style.Once;
				selectedOverlays[i].GetComponent<TweenAlpha>().from = selectedOverlays[i].GetComponent<UISprite>().color.a;
				selectedOverlays[i].GetComponent<TweenAlpha>().to = 0f;
				selectedOverlays[i].GetComponent<TweenAlpha>().duration = 0.5f;
				selectedOverlays[i].GetComponent<TweenAlpha>().Play();
			}
		}
	}

	public void OnBackButtonPressed()
	{
		// The rules are marked dirty before returning to the main menu, the same as on the
		// free-for-all page.
		GlobalGameManager.areMatchRulesDirty = true;
		ShowPage("MainMenu", Global.FPSMainSceneName);
	}

	public void SetCountDownLabel(float countValue, string formatString = "{0:F0}")
	{
		// Example: 7.4 with "{0:F0}" gives "7" between the before and after strings.
		countDownLabel.text = countDownLabelBeforeCounter + string.Format(formatString, countValue) + countDownLabelAfterCounter;
	}
}
