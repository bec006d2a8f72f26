/*
 * Fills the bank popup with the place's name and, for a bank in an area the player's faction owns,
 * the coins and energy deposited, then places the box, focuses the camera and opens the large box.
 */
using UnityEngine;

namespace DrasaNia
{
	public class InfoBankBox : GameBehaviour
	{
		public UILabel bankName;
		public UILabel coinAmount;
		public GameObject largeBox;
		public UILabel energyAmount;
		public UIWidget up;
		public UIWidget down;

		public void Init (BuildingData poiData, BankDetails bankDetails)
		{
			// GetType equality matches only these exact classes; any other type leaves the
			// previous name text in place.
			if (poiData.GetType() == typeof(PointOfInterestData)) {
				PointOfInterestData newData = (PointOfInterestData)poiData;
				bankName.text = "Place Info: " + newData.subCategory.getPointOfInterestSubCategoryName();
			} else if (poiData.GetType() == typeof(StructureData)) {
				StructureData newData = (StructureData)poiData;
				bankName.text = "Place Info: " + newData.category.getStructureCategoryName();
			}

			// Reset to "0" first so a bank with no deposit data, or one owned by another faction,
			// never shows amounts left from the last bank.
			coinAmount.text = "0";
			energyAmount.text = "0";

			if (Game.IsOwnedByPlayerFaction (poiData.areaId)) {
				
				// A null result means no deposit is recorded for this bank id, and the zeros stay.
				BankData bankData = GameManager.CheckBankDeposit(bankDetails.id);

				// we have stored the data about this bank now, update the info data
				if (bankData != null) {
					coinAmount.text = bankData.coin.ToString();
					energyAmount.text = bankData.energy.ToString();
				}	

			} 
			else{
				
				Debug.LogWarning ("BANK DETAILS ON OPPOSING FACTION TO DO");
			}

			Vector3 worldPosition = Game.GetUnityPosition (poiData.geoLocation);

			// A place in the lower half of the screen moves the box to the up anchor, as in the
			// other info boxes.
			if (GUIManager.mapCamera.WorldToScreenPoint (worldPosition).y < Screen.height / 2) {
				transform.position = up.transform.position;
			} else {
				transform.position = down.transform.position;
			}

			CameraControlButtonMethods cameraFocus = FindObjectOfType<CameraControlButtonMethods>();
			cameraFocus.SetCameraToFocus(worldPosition);

			SetLargeBoxActive (true);
		}

		private void SetLargeBoxActive (bool active)
		{
			largeBox.SetActive (active);
		}
	}
}
