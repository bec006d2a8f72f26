/*
 * Upgrade dialog for a building. InitBuildingUpgrade resets both sliders and checks the building's
 * last upgrade time and duration, then shows either a countdown to the next level or the slider
 * box. The slider callbacks scale the slider value by the most the player can give and pick a low,
 * medium or high icon for each third. Confirming sends the chosen coin and energy amounts, marking
 * consumption when both exactly cover what remains, and then dismisses the dialog. In the tutorial
 * the dialog may stay open.
 */
using UnityEngine;
using System.Collections;
using System;

namespace DrasaNia
{
    public class UpgradePopupBoxes : GameBehaviour {

        public UILabel title;
        public UILabel CryptocoinsValueLabel;
        public UILabel EnergyValueLabel;
        public UILabel upgradeLevelLabel;
        public UILabel timerValue;

        public UISlider coinsSlider, energySlider;
        public UpgradeIconSwapper coinsSwapper, energySwapper;
        public GameObject upgradeBox;
        public GameObject timerContainer;

        /// <summary>
        /// Set by InitBuildingUpgrade; the slider, max and confirm methods all read it, so Init
        /// must run first.
        /// </summary>
        BuildingData currentBuildingData;

        float currentEnergyValue = 0;
        float currentCryptocoinsValue = 0;

        public void InitBuildingUpgrade(BuildingData buildingData)
        {
            currentBuildingData = buildingData;

            upgradeLevelLabel.text = "Current Level " + buildingData.upgradeLevel;

            StructureCategoryData poi = GUIManager.SearchPOICategoryData(buildingData);

            coinsSlider.value = 0;
            energySlider.value = 0;
            currentEnergyValue = 0;
            currentCryptocoinsValue = 0;

            // The labels start at 0 over the player's contribution limit, for example "0 / 150".
            CryptocoinsValueLabel.text = ((int)currentCryptocoinsValue) + " / " + (int)getMaxCriptocoins();
            EnergyValueLabel.text = ((int)currentEnergyValue) + " / " + (int)getMaxEnergy();

            coinsSwapper.setIcon(0);
            energySwapper.setIcon(0);

            // Elapsed minutes since the last upgrade, in UTC; fewer than upgradeTime means the
            // upgrade is still running. Example: started 20 minutes ago with upgradeTime 60, the
            // timer shows with 40 minutes left.
            DateTime currentTime = DateTime.Now.ToUniversalTime();
            double minutes_elapsed_from_upgrade = currentTime.Subtract(buildingData.lastUpgradeTime).TotalMinutes;
            if (minutes_elapsed_from_upgrade < buildingData.upgradeTime)
            {
                // These are exact type checks; any other BuildingData type leaves the title
                // unchanged.
                if (buildingData.GetType() == typeof(PointOfInterestData))
                {
                    PointOfInterestData poiData = (PointOfInterestData)buildingData;
                    title.text = "This " + poiData.subCategory.getPointOfInterestSubCategoryName() + " is upgrading to level " + (poiData.upgradeLevel + 1);
                }
                else if (buildingData.GetType() == typeof(StructureData))
                {
                    StructureData structureData = (StructureData)buildingData;
                    title.text = "This " + structureData.category.getStructureCategoryName() + " is upgrading to level " + (structureData.upgradeLevel + 1);
                }

                timerContainer.SetActive(true);
                upgradeBox.SetActive(false);
                // Starts the countdown coroutine while the slider box stays hidden.
                StartCoroutine(updateTimer());
            }
            else
            {
                if (buildingData.GetType() == typeof(PointOfInterestData))
                {
                    PointOfInterestData poiData = (PointOfInterestData)buildingData;
                    title.text = "Do you want to upgrade this " + poiData.subCategory.getPointOfInterestSubCategoryName() + "?";
                }
                else if (buildingData.GetType() == typeof(StructureData))
                {
                    StructureData structureData = (StructureData)buildingData;
                    title.text = "Do you want to upgrade this " + structureData.category.getStructureCategoryName() + "?";
                }

                timerContainer.SetActive(false);
                upgradeBox.SetActive(true);
            }
        }

        private IEnumerator updateTimer()
        {
            DateTime current_date = DateTime.Now.ToUniversalTime();
            DateTime target_date = currentBuildingData.lastUpgradeTime.AddMinutes(currentBuildingData.upgradeTime);
            // elapsed_time holds the time left until lastUpgradeTime plus upgradeTime minutes.
            TimeSpan elapsed_time = target_date.Subtract(current_date);

            while (elapsed_time.TotalSeconds > 0)
            {
                current_date = DateTime.Now.ToUniversalTime();
                // Recomputed on each pass, so the loop ends once the end time has passed.
                target_date = currentBuildingData.lastUpgradeTime.AddMinutes(currentBuildingData.upgradeTime);
                elapsed_time = target_date.Subtract(current_date);

                double days_elapsed_from_upgrade = elapsed_time.Days;
                double hours_elapsed_from_upgrade = elapsed_time.Hours;
                double minutes_elapsed_from_upgrade = elapsed_time.Minutes;
                double seconds_elapsed_from_upgrade = elapsed_time.Seconds;

                // Shows days : hours : minutes : seconds with two digits each; 1 h 5 min 9 s left
                // reads "00 : 01 : 05 : 09".
                timerValue.text = days_elapsed_from_upgrade.ToString("00") + " : " + hours_elapsed_from_upgrade.ToString("00") + " : " + minutes_elapsed_from_upgrade.ToString("00") + " : " + seconds_elapsed_from_upgrade.ToString("00");

                yield return new WaitForSeconds(1);
            }
            
            yield return null;
        }

        
        public void DismissIfPossible()
        {
            // In the tutorial the dialog closes only if the tutorial allows it, and the tutorial
            // is told before it closes.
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

        private void Dismiss()
        {
            upgradeBox.SetActive(false);
            timerContainer.SetActive(false);
            StopCoroutine(updateTimer());
            gameObject.SetActive(false);
        }

        public void setCryptocoinsValue()
        {
            if (UIProgressBar.current != null)
            {
                // UIProgressBar.current is the slider raising the change event; its 0..1 value
                // scales the max. Example: 0.5 of 150 gives 75.
                currentCryptocoinsValue = UIProgressBar.current.value * getMaxCriptocoins();

                CryptocoinsValueLabel.text = ((int)currentCryptocoinsValue) + " / " + (int)getMaxCriptocoins();

                // The thresholds split the slider into thirds: 0.5 picks the medium icon and 0.7
                // the high one.
                if (UIProgressBar.current.value > 2f / 3f)
                    coinsSwapper.setIcon(2);
                else if (UIProgressBar.current.value > 1f / 3f)
                    coinsSwapper.setIcon(1);
                else
                    coinsSwapper.setIcon(0);
            }
        }

        public void setEnergyValue()
        {
            if (UIProgressBar.current != null)
            {
                currentEnergyValue = UIProgressBar.current.value * getMaxEnergy();

                EnergyValueLabel.text = ((int)currentEnergyValue) + " / " + (int)getMaxEnergy();

                if (UIProgressBar.current.value > 2f / 3f)
                    energySwapper.setIcon(2);
                else if (UIProgressBar.current.value > 1f / 3f)
                    energySwapper.setIcon(1);
                else
                    energySwapper.setIcon(0);
            }
        }

        public void confirmUpgrade()
        {
            bool consume = false;

            // Uses exact float equality. It holds when both sliders sit at 1 and each max equals
            // the remaining amount, meaning the player can cover the whole upgrade.
            if (currentEnergyValue == (currentBuildingData.totalEnenrgyToUpgrade - currentBuildingData.storedEnenrgyToUpgrade)
                && currentCryptocoinsValue == (currentBuildingData.totalCoinsToUpgrade - currentBuildingData.storedCoinsToUpgrade))
            {
                consume = true;
            }

            // The amounts are cut to ints, and the area is found from the building's location.
            WWWManager.UpgradeBuilding((int)currentCryptocoinsValue, (int)currentEnergyValue, Game.GetAreaOfGeoLocation(currentBuildingData.geoLocation), currentBuildingData, consume);
            
            DismissIfPossible();
        }

        private float getMaxCriptocoins()
        {

            // The max is the smaller of the player's coins and the remaining need. If nothing
            // remains, or the need is negative, the clamp returns 1.
            if (GameManager.PlayerData.totalCoins < (currentBuildingData.totalCoinsToUpgrade - currentBuildingData.storedCoinsToUpgrade))
                return GameManager.PlayerData.totalCoins;
            else
                return Mathf.Clamp(currentBuildingData.totalCoinsToUpgrade - currentBuildingData.storedCoinsToUpgrade, 1, float.MaxValue);
        }

        private float getMaxEnergy()
        {
            // Same rule for energy: the player's total if it is short of the remaining need,
            // otherwise the need with a floor of 1.
            if (GameManager.PlayerData.totalEnergy < (currentBuildingData.totalEnenrgyToUpgrade - currentBuildingData.storedEnenrgyToUpgrade))
                return GameManager.PlayerData.totalEnergy;
            else
                return Mathf.Clamp(currentBuildingData.totalEnenrgyToUpgrade - currentBuildingData.storedEnenrgyToUpgrade, 1, float.MaxValue);
        }
    }
}
