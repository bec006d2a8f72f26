/*
 * Debug button handler that toggles a BeamAnimator and sets the button label to the action the
 * next press will take.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugScript : MonoBehaviour
{
    [SerializeField]
    private Canvas canvas;
    [SerializeField]
    private Text buttonText;
    [SerializeField]
    private BeamAnimator beam;

    private void Awake()
    {
        if (beam.IsTurnedOn)
        {
            buttonText.text = "Turn beam OFF";
        }
        else
        {
            buttonText.text = "Turn beam ON";
        }
    }

    public void OnBeamButtonPress()
    {
        // The label is switched to the opposite action before the beam call, so it always names
        // what the following press does.
        if (beam.IsTurnedOn)
        {
            buttonText.text = "Turn beam ON";
            beam.FadeOut();
        }
        else
        {
            buttonText.text = "Turn beam OFF";
            beam.FadeIn();
        }
    }
}
