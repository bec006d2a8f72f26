/*
 * Shows one of three icons for levels 0, 1 and 2; any other level leaves the current visibility
 * unchanged.
 */
using UnityEngine;

namespace DrasaNia
{
    public class UpgradeIconSwapper : GameBehaviour {

        public UI2DSprite low, medium, high;

        /// <summary>
        /// UpgradePopupBoxes passes 0, 1 or 2 depending on which third of the slider range is
        /// selected.
        /// </summary>
        public void setIcon(int level)
        {
            switch(level)
            {
                case 0:
                    low.gameObject.SetActive(true);
                    medium.gameObject.SetActive(false);
                    high.gameObject.SetActive(false);
                    break;
                case 1: 
                    low.gameObject.SetActive(false);
                    medium.gameObject.SetActive(true);
                    high.gameObject.SetActive(false);
                    break;
                case 2:
                    low.gameObject.SetActive(false);
                    medium.gameObject.SetActive(false);
                    high.gameObject.SetActive(true);
                    break;
            }
            
        }
    }
}
