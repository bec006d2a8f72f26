/// <summary>
/// Two teams, HUMAN as 0 and EVOLVED as 1, then NONE as 2.
/// </summary>
public enum Team
{
    HUMAN,
    EVOLVED,
    NONE
}
