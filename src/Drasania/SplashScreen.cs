/*
 * Click handler that only writes a debug log entry.
 */
using UnityEngine;
using Gamelogic;

namespace DrasaNia
{
    public class SplashScreen : GameBehaviour
    {
        public void OnClick()
        {
            Debug.Log("OnClick");
        }
    }
}
