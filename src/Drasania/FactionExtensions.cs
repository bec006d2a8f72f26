/*
 * Faction helpers: a lowercase string form of a faction and the parse that reverses it, plus
 * lookups of each faction's colour, player icon and faction icon taken from the GUI manager.
 */
using System;
using System.Collections.Generic;

namespace DrasaNia
{
    public static class FactionExtensions
    {
        public static string ToParameterString(this Faction faction)
        {
            return faction.ToString().ToLower();
        }

        /// <summary>
        /// Filled once from Managers.GUIManager when the static fields initialise, so later
        /// reassignment of those GUIManager fields is not seen here.
        /// </summary>
        private static readonly Dictionary<Faction, UnityEngine.Color> FactionColorMap = new Dictionary<Faction, UnityEngine.Color>
        {
            { Faction.Human, Managers.GUIManager.humanFactionColor },
            { Faction.Evolved, Managers.GUIManager.evolvedFactionColor }
        };

        public static UnityEngine.Color FactionColor(this Faction faction)
        {
            // Only Human and Evolved are keys; any other value throws KeyNotFoundException, as in
            // the two maps below.
            return FactionColorMap[faction];
        }

        private static readonly Dictionary<Faction, UnityEngine.Texture> FactionPlayerIcon = new Dictionary<Faction, UnityEngine.Texture>
        {
            { Faction.Human, Managers.GUIManager.humanPlayerICon },
            { Faction.Evolved, Managers.GUIManager.evolvedPlayerIcon }
        };

        public static UnityEngine.Texture PlayerIcon(this Faction faction)
        {
            return FactionPlayerIcon[faction];
        }

        private static readonly Dictionary<Faction, UnityEngine.Sprite> FactionIconMap = new Dictionary<Faction, UnityEngine.Sprite>
        {
            { Faction.Human, Managers.GUIManager.humanFactionIcon },
            { Faction.Evolved, Managers.GUIManager.evolvedFactionIcon }
        };

        public static UnityEngine.Sprite FactionIcon(this Faction faction)
        {
            return FactionIconMap[faction];
        }

        /// <summary>
        /// Matching is exact and case-sensitive against the ToParameterString forms, so "human"
        /// parses but "Human", null or an empty string throw ArgumentException.
        /// </summary>
        public static Faction ParseFaction(this string factionName)
        {
            if (factionName == Faction.Human.ToParameterString())
            {
                return Faction.Human;
            }
            else if (factionName == Faction.Evolved.ToParameterString())
            {
                return Faction.Evolved;
            }
            else
            {
                throw new ArgumentException("Invalid faction", "factionName");
            }
        }
    }
}
