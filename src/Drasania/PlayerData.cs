/*
 * Serializable player record covering identity, faction, nickname and team. It also holds coin and
 * energy totals, carried amounts and carry limits, plus experience, level and power. The last
 * known longitude, latitude, rotation and update time are stored too. Faction is kept as a
 * nullable value and is logged on each assignment.
 */
using UnityEngine;
using System;
using DrasaNia;

namespace DrasaNia
{
    /// <summary>
    /// Stores player full data.
    /// </summary>
    [Serializable]
    public class PlayerData
    {
        //Player account credentials
        private string id;
        private Faction? faction;

       
	    public int totalCoins = 0;
	    public int totalEnergy = 0;

	    //What player is carrying now
	    public int carriedCoins = 0;
	    public int carriedEnergy = 0;

	    //Storage limit (buildings need to be upgraded)
	    public int coinsCarryLimit;
	    public int energyCarryLimit;

	    public int experience;

		public int level;

		public int power;

		public float lon;
		public float lat;
		public float rotation;
	    public float lastPositionUpdateTime = 0f;

        private TeamData team;

        public string nickName;
        public Faction Faction
	    {
	        // Reading Faction before any assignment throws InvalidOperationException, because the
	        // nullable has no value.
	        get { return faction.Value; }
	        set
	        {
				Console.Log(ConsoleMessageType.Game, "Faction set: "+value);
				faction = value;
            }
	    }

	    public string ID
	    {
	        get { return id; }
	        set { id = value; }
	    }
	    
	    public PlayerData()
	    {
	        nickName = string.Empty;
	    }
	}
}
