/*
 * Holds one player's match state: identity, team, health and armor, kill and death tallies,
 * position, lobby and match progress flags, and the player's class. updatePersonStats applies a
 * PlayerClass by copying its caps into maxLife and maxArmor and refilling life and armor to them.
 * The private playerClass reference is left out of Unity serialization, so playerClassType is the
 * serialized record of it. The two last-seen properties and Shoot read
 * DataConnection.ServerTimestamp.
 */
using UnityEngine;
using System.Collections.Generic;
using FenteVel.Entities;
using System;

namespace FenteVel.Entities {
    /// <summary>
    /// Info for a player stored in Google firbase database
    /// </summary>
    [Serializable]
    public class Person {
        public Person(int id,String name,Team team,String imageUrl)
        {
            this.id = id;
            username = name;
            this.team = team;
            this.thumbnail = imageUrl;
        }

        /// <summary>
        /// Leaves thumbnail null.
        /// </summary>
        public Person(int id, String name,Team team)
        {
            this.id = id;
            username = name;
            this.team = team;
        }

        public string userID;
        /// <summary>
        /// Computed on every read from DataConnection.ServerTimestamp rather than stored;
        /// lobbyLastSeen returns the same value.
        /// </summary>
        public long lastSteen
        {
            get
            {
                return DataConnection.ServerTimestamp;
            }
        }
        public long lobbyLastSeen
        {
            get
            {
                return DataConnection.ServerTimestamp;
            }
        }
        /// <summary>
        /// This id needs to be unique through all the players
        /// </summary>
        public string username;
        public string thumbnail;
        public int deathCount = 0;
        public int killCount = 0;
        public Coordinates coordinates;
        public bool hasLeft = false;
        public bool matchStarted = false;
        public bool matchEnd = false;
        public bool lobbyStarted = false;
        public long lastShootAt = 0;
        /// <summary>
        /// Both constructors overwrite this -1 default.
        /// </summary>
        public int id = -1;
        public Team team;
        public int armor = 10;
        public int life = 100;
        public int maxLife = 100;
        public int maxArmor = 10;
        public int accuracy;
        private PlayerClass playerClass;
        [SerializeField]
        public List<int> killers = new List<int>();
        [SerializeField]
        public List<int> killed = new List<int>();
        [SerializeField]
        public PlayerClassType playerClassType;
        /// <summary>
        /// Excluded from serialization; holds a loaded image, while thumbnail keeps the string.
        /// </summary>
        [NonSerialized]
        public Texture2D thumbnailImage;
        public int score = 0;

        public void Shoot() {
            this.lastShootAt = DataConnection.ServerTimestamp;
        }

        public int GetHealth() {
            return life;
        }

        public int GetArmor() {
            return armor;
        }

        /// <summary>
        /// Sums life and armor; with the defaults that is 100 + 10 = 110.
        /// </summary>
        public int GetTotalHealth() {
            return life + armor;
        }

        public int GetDeathCount() {
            return deathCount;
        }

        public string GetName() {
            return username;
        }

        public void setPlayerClass(PlayerClass playerClass) {
            this.playerClass = playerClass;
        }

        public PlayerClass getPlayerClass() {
            return this.playerClass;
        }

        /// <summary>
        /// Sets the class and team, copies maxHP and maxArmor into the caps and refills life and
        /// armor. For example, maxHP 150 and maxArmor 20 give life 150 and armor 20 regardless of
        /// earlier damage.
        /// </summary>
        public void updatePersonStats(PlayerClass playerClass, Team team) {
            this.playerClass = playerClass;
            this.maxLife = playerClass.maxHP;
            this.maxArmor = playerClass.maxArmor;
            this.life = maxLife;
            this.armor = maxArmor;
            this.team = team;
            this.playerClassType = playerClass.playerClassType;
        }

    }
}
