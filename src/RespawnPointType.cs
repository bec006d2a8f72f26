/// <summary>
/// Which of the default respawn points around the player a point is (0 to 3, in the order
/// RadarManagerMapBox places them). No caller names a value.
/// </summary>
public enum RespawnPointType
{
}
