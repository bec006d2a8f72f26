/*
 * Serializable map cell record with its owner, faction, coin and energy counts, slot count,
 * location, outline vertices and raid data, plus runtime lists of its buildings and a raid flag.
 * Ownership rests on ownerID alone, which Clear resets together with the faction.
 */
using System;
using System.Collections.Generic;
using Gamelogic.Grids;
using UnityEngine;

namespace DrasaNia
{
    [Serializable]
    public class Area
    {
        public string id;
        public string ownerID;
        public Faction? ownerFaction;
        public string ownerNickName;

        public int coins;
        public int energy;

        public int slotsLeft;

        public GeoLocation geoLocation;

        public List<GeoLocation> cellGeoVertices;

        public RaidData raidData;

        public List<BuildingData> PointsOfInterest { get; set; }
        public bool IsBeingRaided { get; set; }

        /// <summary>
        /// An empty ownerID counts as unclaimed, just like null.
        /// </summary>
        public bool Claimed { get { bool b = !String.IsNullOrEmpty(this.ownerID); return b; } }

        public void Clear()
        {
            this.ownerID = null;
            this.ownerFaction = null;
        }
    }
}
