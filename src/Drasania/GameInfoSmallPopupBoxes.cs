/*
 * Hosts the small info popups for a point of interest, bank, area or the player's own area, each
 * Init switching on one box and filling it. Dismissal hides all four boxes and the host; in
 * tutorial mode it first notifies the tutorial manager, with no permission check.
 */
using DrasaNia;
using UnityEngine;

namespace DrasaNia
{
	public class GameInfoSmallPopupBoxes : GameBehaviour
	{
		[Header("Context Control")]
		public InfoPOIBox poiBox;
		public InfoBankBox bankBox;
		public InfoAreaBox areaBox;
		public InfoYourAreaBox yourAreaBox;

		public string followPlayerId = string.Empty;

		public void InitPOIInformation (BuildingData poiData)
		{
			poiBox.gameObject.SetActive(true);

			poiBox.Init (poiData);
		}

		public void InitAreaInformation (Area area)
		{
			areaBox.gameObject.SetActive(true);

			areaBox.Init (area);
		}
		public void InitYourAreaInformation (Area areaData)
		{
			yourAreaBox.gameObject.SetActive(true);

			yourAreaBox.Init (areaData);
		}
		public void InitBankInformation(BuildingData poiData, BankDetails bankDetails)
		{
			bankBox.gameObject.SetActive(true);

			bankBox.Init (poiData, bankDetails);
		}

		public void DismissIfPossible()
		{
			if (GameManager.GameMode == GameMode.Tutorial) {
				TutorialManager.NotifyDialogDismissed ();
				Dismiss ();
			} else {
				Dismiss ();
			}
		}

		private void Dismiss ()
		{
			followPlayerId = string.Empty;

			// Every box is hidden, not just the one opened, so no box from an earlier Init stays
			// visible next time.
			areaBox.gameObject.SetActive (false);

			yourAreaBox.gameObject.SetActive (false);

			poiBox.gameObject.SetActive(false);

			bankBox.gameObject.SetActive (false);

			gameObject.SetActive (false);
		}
	}
}
