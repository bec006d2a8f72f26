/// <summary>
/// Where a match is played.
/// </summary>
public enum PlaceType
{
    ONLINE,
    INDOOR,
    OUTDOOR,
    SHOOTING_RANGE
}
