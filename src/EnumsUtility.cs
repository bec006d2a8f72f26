/*
 * Maps weapon and ability enum values to fixed name strings.
 */
using UnityEngine;

public class EnumsUtility {
    /// <summary>
    /// Any value not listed, including enum members added later, falls back to "AssaultRifle".
    /// </summary>
    public static string GetWeponName(WeaponType weaponType) {
        switch (weaponType) {
            case WeaponType.ASSAULT_RIFLE:
                return "AssaultRifle";
            case WeaponType.HAND_GUN:
                return "HandGun";
            case WeaponType.SMG:
                return "SMG";
            case WeaponType.SNIPER:
                return "Sniper";
            case WeaponType.SHOTGUN:
                return "Shotgun";
            case WeaponType.REVOLVER:
                return "Revolver";
            default:
                return "AssaultRifle";
        }
    }

    /// <summary>
    /// Unlisted ability types fall back to "AmmoKit-new", the same string returned for AMMOKIT.
    /// </summary>
    public static string GetAbilityPrefabName(AbilityType abilityType) {
        switch (abilityType) {
            case AbilityType.AMMOKIT:
                return "AmmoKit-new";
            case AbilityType.CLAYMORE:
                return "Claymore-new";
            case AbilityType.EMP:
                return "EMP-new";
            case AbilityType.MEDIKIT:
                return "MediKit-new";
            default:
                return "AmmoKit-new";
        }
    }
}
