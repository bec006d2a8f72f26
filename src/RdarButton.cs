using UnityEngine;

/// <summary>
/// Marks the HUD's radar button in a match scene; PlayerManager looks it up when it starts. The
/// button's presses go to IngameHud (OnRadarPressed, OnRadarReleased).
/// </summary>
public class RdarButton : MonoBehaviour
{
}
