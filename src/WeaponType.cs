/// <summary>
/// Six weapon kinds, numbered 0 (ASSAULT_RIFLE) to 5 (REVOLVER) in declared order.
/// </summary>
public enum WeaponType
{
    ASSAULT_RIFLE,
    HAND_GUN,
    SMG,
    SNIPER,
    SHOTGUN,
    REVOLVER
}
