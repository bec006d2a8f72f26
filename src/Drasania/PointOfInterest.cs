using UnityEngine;
using DrasaNia;

namespace DrasaNia
{
    /// <summary>
    /// Clickable point of interest on the map; the click path mirrors Structure.OnClick but opens
    /// the POI popup.
    /// </summary>
    public class PointOfInterest : Building
    {
        public PointOfInterestCategory category;
        public PointOfInterestSubCategory subcategory;

        public PointOfInterestCategory Category
        {
            get { return category; }
            private set { category = value; }
        }

        public int CategoryID
        {
            get { return (int)Category; }
        }

        /// <summary>
        /// Ignores clicks until the game has started and a mode is set. In the tutorial, only POIs
        /// the tutorial allows respond.
        /// </summary>
        public void OnClick()
        {
            Console.Log(ConsoleMessageType.GUI , "Building.OnClick");
            Console.Log(ConsoleMessageType.Flow, Game.GameStarted + " " + GameManager.GameMode);
            if (!Game.GameStarted)
                return;
            if (GameManager.GameMode == GameMode.None)
                return;
            if (GameManager.GameMode == GameMode.Tutorial)
            {
                if (!TutorialManager.CanClickOnPOI(this.PointOfInterestID))
                {
                    return;
                }
            }
            // The MapIconAnimator decides the branch: none yet means create it; present but not
            // selected means select it; already selected means hide the popup.
            var mapIconScript = GetComponent<MapIconAnimator>();
            if (mapIconScript == null)
            {
                // If there isn't map icon script, we need to create one
                // That manages the animation and POI interaction

                Game.ShowAnimatedPoi(this.PointOfInterestID, this.transform.position, category, this.gameObject, this.BuildingColor, this.BuildingIcon);
            }
            else if (GUIManager.CurrentSelectedMapIcon != mapIconScript)
            {
                //If there is already another POI icon selected, deselect and show this one
                Game.OnPOIClick(this.PointOfInterestID, this.transform.position, mapIconScript);
            }
            else
            {
                //If this POI is already the selected one, we hide the popup
                GUIManager.HidePopupIfPossible();
            }
        }
    }
}
