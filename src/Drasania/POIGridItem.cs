/*
 * Fills one entry of a structure-selection grid from StructureCategoryData: icon, name, costs,
 * description and a colour-marked list of prerequisite structures joined with "and" or "or". Init
 * counts how many prerequisites are absent from the given area. It disables the build button when
 * those absent prerequisites block building or when the player lacks energy or coins. OnClick asks
 * poiSelectionPanel to add the structure if the player can still pay.
 */
using System;
using System.Linq;
using UnityEngine;
using Console = DrasaNia.Console;

namespace DrasaNia
{
    public class POIGridItem : GameBehaviour
    {
        public UI2DSprite                                                                               sprite;
        public UILabel                                                                                  nameLabel;
        public UILabel                                                                                  energyLabel;
        public UILabel                                                                                  coinsLabel;
        public UILabel                                                                                  descriptionLabel;
        public UIButton                                                                                 button;
        public UILabel                                                                                  requirementsDescriptionLabel;

        /// <summary>
        /// Kept from Init so OnClick can read the costs.
        /// </summary>
        private StructureCategoryData                                                                   poiData;
        private StructureCategory                                                                       category;
        private POISelectionPanel                                                                       poiSelectionPanel;

        public void Init                                                                                (StructureCategoryData  poiCategory,
                                                                                                         POISelectionPanel      poiSelectionPanel,
                                                                                                         Area                   area)
        {
            sprite.sprite2D = poiCategory.icon;
            nameLabel.text = poiCategory.name;
            category = poiCategory.structureCategory;
            energyLabel.text = poiCategory.energyValue.ToString();
            coinsLabel.text = poiCategory.coinValue.ToString();
            descriptionLabel.text = poiCategory.description;
            poiData = poiCategory;
            this.poiSelectionPanel = poiSelectionPanel;

            // Breaks down the dependencies for the structure
            string requirementsDescription = "Requires: ";
            // Starts at the number of prerequisites and goes down by one for each prerequisite
            // found in the area; it stays 0 when there are none.
            var numberOfDependencies = 0;
            // A null or empty prerequisite list shows NONE and leaves the count at 0, so only
            // costs can disable the button.
            if (poiCategory.prerequisitesStructures != null && poiCategory.prerequisitesStructures.Count > 0)
            {
                numberOfDependencies = poiCategory.prerequisitesStructures.Count;
                // loop through the dependency list
                for(int i = 0; i < poiCategory.prerequisitesStructures.Count; i++)
                {
                    // tacks on the word "and" between entries,
                    // but not the first one
                    if(i > 0)
                    {
                        // prerequisitesAnd sets both the joining word here and, further down,
                        // which rule the absent count is judged by.
                        if (poiCategory.prerequisitesAnd)
                        {
                            requirementsDescription += " and ";
                        }
                        else
                        {
                            requirementsDescription += " or ";
                        }
                    }

                    // tacks on the entry with the appropriate decorator
                    requirementsDescription += "[99ff00]";
                    // The name sits between NGUI colour tags: the bracketed hex code before it
                    // opens a colour and [-] after it closes it.
                    requirementsDescription += poiCategory.prerequisitesStructures[i].ToString();
                    requirementsDescription += "[-]";

                    // Check Area for this prereq
                    if (area != null && area.PointsOfInterest != null)
                    {
                        // With no area or no points of interest nothing is found, so every
                        // prerequisite stays counted as absent.
                        foreach (var poi in area.PointsOfInterest)
                        {
                            // Only points whose exact runtime type is StructureData count; any
                            // other type, subclasses included, is skipped.
                            if (poi.GetType() != typeof(StructureData))
                            {
                                continue;
                            }
                            // The cast cannot fail because the exact-type check above passed.
                            StructureData structure = (StructureData)poi;
                            if (poiCategory.prerequisitesStructures[i].Equals(structure.category))
                            {
                                // The first matching structure lowers the count once for this
                                // prerequisite.
                                numberOfDependencies--;
                                break;
                            }
                        }
                    }

                }

            }
            else
            {
                requirementsDescription = "Requires: NONE";
            }
            requirementsDescriptionLabel.text = requirementsDescription;

            var canAfford = true;
            // With "and", any absent prerequisite blocks building. For example, prerequisites A
            // and B with only A in the area leave 1 absent, so the button is disabled.
            if (numberOfDependencies > 0 && poiCategory.prerequisitesAnd)
            {
                canAfford = false;
                Debug.Log("************************************    " 
                    + poiCategory.name + "  first check " 
                    + poiCategory.prerequisitesStructures.Count + "  " 
                    + numberOfDependencies);
            }
            else if (poiCategory.prerequisitesStructures != null && numberOfDependencies > 0 && numberOfDependencies == poiCategory.prerequisitesStructures.Count)
            {
                // With "or", building is blocked only when every prerequisite is absent. A or B
                // with only A present leaves 1 of 2, so building stays allowed; with neither
                // present, 2 equals 2 and it is blocked.
                canAfford = false;
                Debug.Log("************************************    " 
                    + poiCategory.name + "  second check " 
                    + poiCategory.prerequisitesStructures.Count + "  " 
                    + numberOfDependencies);
            }

            // Costs above the player's current totals also disable the button, but equal totals
            // are enough: 50 coins covers a cost of 50.
            if (poiCategory.energyValue > GameManager.PlayerData.totalEnergy)
            {
                canAfford = false;
            }
            if (poiCategory.coinValue > GameManager.PlayerData.totalCoins)
            {
                canAfford = false;
            }

            // Enables or disables build option based on whether or not they have enough resources
            if (canAfford)
            {
                button.isEnabled = true;
                // The child label is recoloured along with the enabled flag.
                button.GetComponentInChildren<UILabel>().color = button.defaultColor;
            }
            else
            {
                button.isEnabled = false;
                button.GetComponentInChildren<UILabel>().color = button.disabledColor;
            }
        }

        public void OnClick()
        {
            // Resources are checked again at click time, since totals may have changed after Init.
            // Prerequisites are not checked here; that rests on the button state set in Init.
            if (GameManager.PlayerData.totalCoins >= poiData.coinValue &&
                GameManager.PlayerData.totalEnergy >= poiData.energyValue)
            {
                poiSelectionPanel.AddStructure(category, poiData.coinValue, poiData.energyValue);
            }
            else
            {
                GUIManager.ShowMessage("You do not have enough resources to build this item.", DoNothing);
            }
        }
    }
}
