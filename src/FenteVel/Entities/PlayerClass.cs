using System;
using UnityEngine;

namespace FenteVel.Entities {
    /// <summary>
    /// This class contains the description of a player class, for each game a list of this
    /// elements will be distributed randomly to the players
    /// </summary>
    [Serializable]
    public class PlayerClass {
        //The primary weapon for this class
        public WeaponType primaryWeapon;
        public WeaponType secondaryWeapon;

        //Duration of the HP and Armor attributes of the player
        public int maxHP;
        public int maxArmor;

        //Name of the primary ability of this class
        public AbilityType primaryAbility;
        public AbilityType secondaryAbility;

        /// <summary>
        /// updatePersonStats copies this into Person, together with maxHP and maxArmor as the
        /// player's maxima.
        /// </summary>
        public PlayerClassType playerClassType;
        public string playerClassName;

    }
}
