/// <summary>
/// The slot of each value in a DataHit's array.
/// </summary>
public enum DataHitEnum
{
    SHOOTER_ID,
    TARGET_ID,
    MATCH_ID,
    TARGET_TEAM,
    TARGET_DEATH_COUNT,
    TARGET_LIFE,
    DAMAGE
}
