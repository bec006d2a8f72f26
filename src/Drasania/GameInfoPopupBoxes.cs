/*
 * Hosts the large info popup, which switches on the player box or the building box and fills it,
 * then hides everything together on dismissal. In tutorial mode dismissal waits for the tutorial
 * manager's permission and notifies it first; otherwise it closes at once.
 */
using DrasaNia;
using UnityEngine;

namespace DrasaNia
{
	public class GameInfoPopupBoxes : GameBehaviour
	{
		[Header("Context Control")]
		public InfoPlayerBox playerBox;
		public InfoBuildingBox buildingBox;

		/// <summary>
		/// Id of the player whose box was last opened; reset to empty when the popup is dismissed.
		/// </summary>
		public string followPlayerId = string.Empty;

		public void InitPlayerInformation(PlayerData playerData)
		{
			playerBox.gameObject.SetActive(true);
			playerBox.Init(playerData);
			followPlayerId = playerData.ID;
		}

		public void InitBuildingInformation (BuildingData poiData)
		{
			buildingBox.gameObject.SetActive(true);

			buildingBox.Init (poiData);
		}

		public void InitBuildingInformation (BuildingData poiData, BankDetails bankDetails)
		{
			buildingBox.gameObject.SetActive(true);

			buildingBox.Init (poiData, bankDetails);
		}

		public void DismissIfPossible()
		{
			if (GameManager.GameMode == GameMode.Tutorial)
			{
				if (TutorialManager.CanDimissDialog())
				{
					TutorialManager.NotifyDialogDismissed();

					Dismiss();
				}
			}
			else
			{
				Dismiss();
			}
		}

		private void Dismiss ()
		{
			playerBox.gameObject.SetActive(false);
			followPlayerId = string.Empty;

			buildingBox.gameObject.SetActive(false);
			buildingBox.Dismiss ();

			gameObject.SetActive(false);
		}
	}
}
