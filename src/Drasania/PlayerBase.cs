/*
 * Game behaviour that holds the area ID passed to Init.
 */
using UnityEngine;

namespace DrasaNia
{
    public class PlayerBase : GameBehaviour
    {

        private string areaID;

        public void Init(string areaID)
        {
            this.areaID = areaID;
        }

        public void OnClick()
        {

        }
    }
}
