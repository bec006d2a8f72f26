/// <summary>
/// The four abilities, numbered 0 (AMMOKIT) through 3 (CLAYMORE).
/// </summary>
public enum AbilityType
{
    AMMOKIT,
    EMP,
    MEDIKIT,
    CLAYMORE
}
