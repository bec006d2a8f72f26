/*
 * Info page whose back button calls the two-argument UIPage ShowPage with empty strings.
 */
using UnityEngine;

public class UIOutdoorInfoPage : UIPage
{
	public void OnBackButtonPressed()
	{
		ShowPage(string.Empty, string.Empty);
	}
}
