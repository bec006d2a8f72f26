/// <summary>
/// Four player classes as 0 to 3, then NONE as 4.
/// </summary>
public enum PlayerClassType
{
    ASSAULT,
    SNIPER,
    MEDIC,
    ENGINEER,
    NONE
}
