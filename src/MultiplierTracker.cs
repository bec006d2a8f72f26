/*
 * Shows the active mini-game's score multiplier in the Text on the same object. Each frame it
 * checks for a HeadshotGameManager first and a DroneGameManager second.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiplierTracker : MonoBehaviour
{
    Text multiplierText;

    HeadshotGameManager hsgmInstance;
    DroneGameManager drgmInstance;

    // Use this for initialization
    void Start()
    {
        // These lookups only test which manager exists, and the values are read through
        // IZSingleton Instance. If neither manager is found, the text is never changed.
        hsgmInstance = FindObjectOfType<HeadshotGameManager>();
        drgmInstance = FindObjectOfType<DroneGameManager>();

        multiplierText = GetComponent<Text>();
    }

    // Update is called once per frame
    void Update()
    {
        if (multiplierText == null)
        {
            return;
        }

        if (hsgmInstance != null)
        {
            if (IZSingleton<HeadshotGameManager>.Instance.Multiplier > 1)
            {
                // A multiplier of 3 shows "X3", while 1 or less clears the text.
                multiplierText.text = "X" + IZSingleton<HeadshotGameManager>.Instance.Multiplier;
            }
            else
            {
                multiplierText.text = string.Empty;
            }
        }
        else if (drgmInstance != null) 
        {
            if (IZSingleton<DroneGameManager>.Instance.Multiplier > 1)
            {
                multiplierText.text = "X" + IZSingleton<DroneGameManager>.Instance.Multiplier;
            }
            else
            {
                multiplierText.text = string.Empty;
            }
        }
    }
}
