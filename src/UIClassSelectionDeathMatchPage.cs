/*
 * Class picker for the free-for-all match lobby. Each class button stores the chosen class on the
 * shared GameManager and retunes the TweenAlpha on all four overlays, so only the picked card
 * keeps pulsing while the rest fade out. The confirm and back buttons hand off to ShowPage with a
 * page name and a scene. SetCountDownLabel is driven from outside to refresh the countdown text.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UIClassSelectionDeathMatchPage : UIPage
{
	/// <summary>
	/// Slot order is fixed by the handlers below: 0 sniper, 1 engineer, 2 assault, 3 medic. Every
	/// slot must hold an object with both a TweenAlpha and a UISprite, or the handlers throw
	/// partway through the loop.
	/// </summary>
	public GameObject[] selectedOverlays = new GameObject[4];

	[SerializeField]
	private UILabel countDownLabel;

	/// <summary>
	/// Fixed text placed before and after the formatted number in SetCountDownLabel.
	/// </summary>
	[SerializeField]
	private string countDownLabelBeforeCounter;

	[SerializeField]
	private string countDownLabelAfterCounter;

	public void OnConfirmationButtonPressed()
	{
		ShowPage("DeathMatchLeaderBoardPage", Global.FPSQuickMatchSceneName);
	}

	public void OnBackButtonPressed()
	{
		// The rules are marked dirty before leaving the lobby, so whatever reads this flag treats
		// the current match rules as stale.
		GlobalGameManager.areMatchRulesDirty = true;
		ShowPage("MainMenu", Global.FPSMainSceneName);
	}

	public void OnSniperPressed()
	{
		IZSingleton<GameManager>.Instance.selectedClassType = PlayerClassType.SNIPER;
		// All four overlays are retuned on every press, so picking a new class also cancels the
		// pulse left on the previous one.
		for (int i = 0; i < 4; i++)
		{
			if (i == 0)
			{
				// The sniper card runs its ping-pong from 0.85 down to 0.25. The other three cards
				// run the same range from 0.25 up to 0.85.
				selectedOverlays[i].GetComponent<TweenAlpha>().from = 0.85f;
				selectedOverlays[i].GetComponent<TweenAlpha>().to = 0.25f;
				selectedOverlays[i].GetComponent<TweenAlpha>().duration = 1f;
				selectedOverlays[i].GetComponent<TweenAlpha>().style = UITweener.Style.PingPong;
				selectedOverlays[i].GetComponent<TweenAlpha>().Play();
			}
			else
			{
				// Each fade starts from the sprite's current alpha rather than a constant, so a
				// card faded halfway out does not jump back to full before going to 0.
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

	/// <summary>
	/// This handler picks the assault class and drives overlay slot 2.
	/// </summary>
	public void OnPressed()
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

	public void SetCountDownLabel(float countValue, string formatString = "{0:F0}")
	{
		// Example: countValue 12.6 with the default "{0:F0}" formats as "13", which is then
		// wrapped by the before and after strings.
		countDownLabel.text = countDownLabelBeforeCounter + string.Format(formatString, countValue) + countDownLabelAfterCounter;
	}
}
