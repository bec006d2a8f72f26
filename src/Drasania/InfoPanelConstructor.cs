/*
 * Shows a building's description and resource icons; its category fields and has... flags are
 * filled by InfoBuildingBox from a template before Init is called. Both Init overloads activate
 * the panel and the icon container before switchOnComponent, whose final check uses
 * activeInHierarchy, which is false while any parent is inactive.
 */
using UnityEngine;

namespace DrasaNia
{
	public class InfoPanelConstructor : GameBehaviour
	{
		public bool isStructure;
		public PointOfInterestCategory poiCategory;
		public PointOfInterestSubCategory poiSubCategory;
		public StructureCategory structureCategory;
		public UILabel descriptionLabel;
		public string description;

		public bool hasCryptocoinsInfo;
		public bool hasEnergyInfo;
		public bool hasBankInfo;

		public GameObject iconsContainer;
		public GameObject coinsIcon;
		public GameObject energyIcon;
		public GameObject bankIcon;
		public GameObject resourceLabel;

		public void Init (BuildingData poiData)
		{	
			gameObject.SetActive (true);
			iconsContainer.SetActive (true);
			descriptionLabel.text = description;
			// Passing null bank details shows the building's own amounts.
			switchOnComponent(poiData, null);
		}

		public void Init (BuildingData poiData, BankDetails bankDetails)
		{	
			gameObject.SetActive (true);
			iconsContainer.SetActive (true);
			descriptionLabel.text = description;
			switchOnComponent(poiData, bankDetails);
		}

		private void switchOnComponent(BuildingData poiData, BankDetails bankDetails) {
			// All icons start hidden so flags from a previous building do not leave icons visible.
			coinsIcon.SetActive (false);
			energyIcon.SetActive (false);
			bankIcon.SetActive (false);

			// Get the bank by the id if the bank details are not null
			BankData bankData = null;

			if (bankDetails != null) {

				bankData = GameManager.CheckBankDeposit(bankDetails.id);
			}

			int coins = 0;
			int energy = 0;

			// When a deposit is found, its amounts replace the building's own.
			if (bankData != null) {
				coins = bankData.coin;
				energy = bankData.energy;
			}

			// hasBankInfo alone also turns on both the coin and energy icons; a bank with 30 coins
			// on deposit shows "30" even if the building itself holds 0.
			if (hasCryptocoinsInfo || hasBankInfo) {
				if (bankData != null) {
					coinsIcon.GetComponentInChildren<UILabel> ().text = coins.ToString ();
				} else {
					coinsIcon.GetComponentInChildren<UILabel> ().text = poiData.coins.ToString ();
				}

				coinsIcon.SetActive (true);
			}
			
			if (hasEnergyInfo || hasBankInfo) {
				if (bankData != null) {
					energyIcon.GetComponentInChildren<UILabel>().text = energy.ToString();
				} else {
					energyIcon.GetComponentInChildren<UILabel>().text = poiData.energy.ToString();
				}

				energyIcon.SetActive(true);
			}

			if (energyIcon.activeInHierarchy || coinsIcon.activeInHierarchy || bankIcon.activeInHierarchy) {
				resourceLabel.SetActive (true);
			} else {
				resourceLabel.SetActive (false);
			}
		}
	}
}
