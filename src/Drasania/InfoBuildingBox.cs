/*
 * Builds the detailed building panel: name, HP, armor, efficiency and upgrade-progress labels, a
 * description panel chosen from templates by category, and either the upgrade resources or a live
 * countdown to the end of the current upgrade. The building is kept in a field so the countdown
 * coroutine reads its upgrade time on each tick.
 */
using UnityEngine;
using System.Collections;
using System;

namespace DrasaNia
{
	public class InfoBuildingBox : GameBehaviour
	{
		public UILabel nameLabel;
		public UILabel hpLabel;
		public UILabel armorLabel;

		public UILabel efficiencyLabel;
		public UILabel upgradeLevelLabel;
		public UILabel coinsValueLabel;
		public UILabel energyValueLabel;
		public UISlider coinsSlider;
		public UISlider energySlider;
		public UILabel upgradeInfoLabel;
		public UILabel upgradeTimerInfoLabel;

		public InfoPanelConstructor originalPanelConstructor;
		public GameObject upgradeContainer;
		public GameObject timerContainer;
		public UILabel days;
		public UILabel hours;
		public UILabel minutes;
		public UILabel seconds;

		/// <summary>
		/// Templates searched by category; the matching one's settings are copied onto
		/// originalPanelConstructor.
		/// </summary>
		public InfoPanelConstructor[] infoPanelConstructors;
		
		public GameObject InfoPanelConstructorContainer;

		private GameObject currentInfoPanelConstructor;
		private BuildingData currentBuildingData;

		public void Init (BuildingData poiData, BankDetails bankdetails)
		{

			StructureCategoryData areaInformation = GUIManager.SearchPOICategoryData (poiData);
		currentBuildingData = poiData;
			if (poiData.GetType() == typeof(PointOfInterestData)) {
				PointOfInterestData newData = (PointOfInterestData)poiData;
				nameLabel.text = newData.subCategory.getPointOfInterestSubCategoryName().ToUpper ();
			} else if (poiData.GetType() == typeof(StructureData)) {
				StructureData newData = (StructureData)poiData;
				nameLabel.text = newData.category.getStructureCategoryName().ToUpper ();
			}
		
			// HP and totalHP are scaled by 100 for display, so values 0.75 and 1 show as 75/100;
			// efficiency likewise becomes a percentage.
			hpLabel.text = "HP: " + "[1D9BFAFF]"+poiData.HP*100+"/"+poiData.totalHP*100+"[-]";
			armorLabel.text = "Armor: " + "[1D9BFAFF]"+poiData.armor+"[-]";
			efficiencyLabel.text = "Efficiency: " + "[1D9BFAFF]"+(poiData.efficiency*100)+"%[-]";
			coinsValueLabel.text = poiData.storedCoinsToUpgrade+"/"+poiData.totalCoinsToUpgrade;
			energyValueLabel.text = poiData.storedEnenrgyToUpgrade+"/"+poiData.totalEnenrgyToUpgrade;
			// The casts give a fractional fill: 50 stored of 200 needed sets the slider to 0.25.
			coinsSlider.value =  (float)poiData.storedCoinsToUpgrade / (float)poiData.totalCoinsToUpgrade;
			energySlider.value = (float)poiData.storedEnenrgyToUpgrade / (float)poiData.totalEnenrgyToUpgrade;	
			upgradeLevelLabel.text = "Level " + poiData.upgradeLevel;	
			upgradeInfoLabel.text = "RESOURCES TO UPGRADE TO LEVEL " + (poiData.upgradeLevel+1);
			upgradeTimerInfoLabel.text = "UPGRADE TO LEVEL " + (poiData.upgradeLevel+1) + " IN";
			// Stays 0 when no template matches, so the first template is the fallback.
			int infoPanelConstructorId = 0;

			if (poiData.GetType() == typeof(PointOfInterestData)) {
				PointOfInterestData newData = (PointOfInterestData)poiData;
				for (int i = 0; i < infoPanelConstructors.Length; i++) {
					// For a point of interest the template must match the subcategory and not be
					// marked as a structure; the first match wins.
					if ((infoPanelConstructors [i].poiSubCategory == newData.subCategory) && (!infoPanelConstructors [i].isStructure)) {
						infoPanelConstructorId = i;
						break;
					}
				}
			} else if (poiData.GetType() == typeof(StructureData)) {
				StructureData newData = (StructureData)poiData;
				for (int i = 0; i < infoPanelConstructors.Length; i++) {
					// Structures match on category and must carry the isStructure flag.
					if ((infoPanelConstructors [i].structureCategory == newData.category) && (infoPanelConstructors [i].isStructure)) {
						infoPanelConstructorId = i;
						break;
					}
				}
			}
			// The template's settings are copied before Init, which reads the description and the
			// has... flags to pick the icons shown.
			originalPanelConstructor.description = infoPanelConstructors [infoPanelConstructorId].description;
			originalPanelConstructor.poiCategory = infoPanelConstructors [infoPanelConstructorId].poiCategory;
			originalPanelConstructor.poiSubCategory = infoPanelConstructors [infoPanelConstructorId].poiSubCategory;
			originalPanelConstructor.structureCategory = infoPanelConstructors [infoPanelConstructorId].structureCategory;
			originalPanelConstructor.hasBankInfo = infoPanelConstructors [infoPanelConstructorId].hasBankInfo;
			originalPanelConstructor.hasCryptocoinsInfo = infoPanelConstructors [infoPanelConstructorId].hasCryptocoinsInfo;
			originalPanelConstructor.hasEnergyInfo = infoPanelConstructors [infoPanelConstructorId].hasEnergyInfo;
			originalPanelConstructor.isStructure = infoPanelConstructors [infoPanelConstructorId].isStructure;

			// Null bankdetails make the panel show the building's own coins and energy.
			originalPanelConstructor.Init (poiData,bankdetails);


			System.DateTime PhoneDateTime = System.DateTime.Now; 
			// Current UTC time; the difference below treats lastUpgradeTime as UTC too.
			System.DateTime currentTime = PhoneDateTime.ToUniversalTime();

			double difference = currentTime.Subtract(currentBuildingData.lastUpgradeTime).TotalMinutes;

			// Fewer minutes since the last upgrade than upgradeTime means it is still running:
			// with upgradeTime 60 and 45 minutes elapsed, the timer shows 15 minutes left in place
			// of the upgrade resources.
			if (difference < currentBuildingData.upgradeTime) {
				timerContainer.SetActive (true);
				upgradeContainer.SetActive (false);
				StartCoroutine (updateTimer ());
			} else {
				timerContainer.SetActive (false);
				upgradeContainer.SetActive (true);
			} 
		}

		/// <summary>
		/// Opens the panel without bank details.
		/// </summary>
		public void Init (BuildingData poiData)
		{
			Init (poiData, null);	
		}

		/// <summary>
		/// Recomputes the remaining time from the stored building once a second, so changes to
		/// lastUpgradeTime or upgradeTime show on the next tick, and writes days, hours, minutes
		/// and seconds as two digits each.
		/// </summary>
		private IEnumerator updateTimer ()
		{
			System.DateTime PhoneDateTime = System.DateTime.Now; 
			System.DateTime currentTime = PhoneDateTime.ToUniversalTime();

			System.DateTime targetTime = currentBuildingData.lastUpgradeTime.AddMinutes(currentBuildingData.upgradeTime);

			System.TimeSpan ts = targetTime.Subtract(currentTime);

			// The loop ends once the target time has passed; the labels keep the last values
			// written.
			while (ts.TotalSeconds > 0) {
				PhoneDateTime = System.DateTime.Now; 
				currentTime = PhoneDateTime.ToUniversalTime();
				targetTime = currentBuildingData.lastUpgradeTime.AddMinutes(currentBuildingData.upgradeTime);
				ts = targetTime.Subtract(currentTime);

				double days_elapsed_from_upgrade = ts.Days;
				double hours_elapsed_from_upgrade = ts.Hours;
				double minutes_elapsed_from_upgrade = ts.Minutes;
				double seconds_elapsed_from_upgrade = ts.Seconds;

				// The "00" format pads each part: 1 day 2 h 3 min 4 s remaining shows 01 02 03 04.
				days.text = (days_elapsed_from_upgrade).ToString("00");
				hours.text = (hours_elapsed_from_upgrade).ToString("00");
				minutes.text = (minutes_elapsed_from_upgrade).ToString("00");
				seconds.text = (seconds_elapsed_from_upgrade).ToString("00");

				yield return new WaitForSeconds (1f);
			}
			yield return null;
		}

		/// <summary>
		/// Called by GameInfoPopupBoxes when the popup is dismissed.
		/// </summary>
		public void Dismiss ()
		{
			StopCoroutine (updateTimer ());
		}

	}
}
