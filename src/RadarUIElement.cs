using UnityEngine;

/// <summary>
/// One icon on the HUD radar: a player, a spawn point or a dropped ability. IngameHud keeps its
/// angle and distance and places it around the radar's centre; a player's icon shows its primary
/// look while alive and its secondary (dead) look after a kill.
/// </summary>
public class RadarUIElement : MonoBehaviour
{
    public string radarIndex;
    public float radarAngle;
    public float radarDistance;
    public Vector3 realPosition;
    public IngameHud.RadarElementType type;

    public GameObject primaryIcon;
    public GameObject secondaryIcon;

    /// <summary>
    /// Puts the icon at relativeDistance from the radar's centre, at angleInDeg counted from the
    /// radar's x axis toward its y axis (as RadarManagerMapBox.AngleInDeg counts from world x toward
    /// world z).
    /// </summary>
    public void ChangePositionOnRadar(float angleInDeg, float relativeDistance)
    {
        float radians = angleInDeg * Mathf.Deg2Rad;
        transform.localPosition = new Vector3(Mathf.Cos(radians) * relativeDistance, Mathf.Sin(radians) * relativeDistance, 0);
    }

    /// <summary>
    /// Takes the icon off the radar until the element is placed again.
    /// </summary>
    public void HideForRespawn()
    {
        gameObject.SetActive(false);
    }

    public void activatePrimaryIcon()
    {
        SetIcons(true);
    }

    public void activateSecondaryIcon()
    {
        SetIcons(false);
    }

    private void SetIcons(bool primary)
    {
        if (primaryIcon != null)
            primaryIcon.SetActive(primary);
        if (secondaryIcon != null)
            secondaryIcon.SetActive(!primary);
    }
}
