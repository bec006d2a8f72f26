/*
 * Shows the active mini-game's score each frame, preferring a HeadshotGameManager over a
 * DroneGameManager. It leaves the text unchanged when neither exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreTracker : MonoBehaviour
{
    Text scoretext;

    HeadshotGameManager hsgmInstance;
    DroneGameManager drgmInstance;

    // Use this for initialization
    void Start()
    {
        hsgmInstance = FindObjectOfType<HeadshotGameManager>();
        drgmInstance = FindObjectOfType<DroneGameManager>();

        scoretext = GetComponent<Text>();
    }

    // Update is called once per frame
    void Update()
    {
        if (scoretext == null)
        {
            return;
        }

        if (hsgmInstance != null)
        {
            // The score gets six-digit zero padding inside a rich-text colour tag, so a score of
            // 1234 reads "SCORE:" followed by 001234 in that colour.
            scoretext.text = "SCORE:<color=#00ddff>" + IZSingleton<HeadshotGameManager>.Instance.Score.ToString("000000") + "</color>";
        }
        else if (drgmInstance != null) 
        {
            scoretext.text = "SCORE:<color=#00ddff>" + IZSingleton<DroneGameManager>.Instance.currentScore.ToString("000000") + "</color>";
        }
    }
}
