/*
 * Plain data holders, nested in one serializable outer class, carry match setup, reservations,
 * nearby-user queries, leaderboard and public profile records, hit and ability events, and weapon,
 * class and drone settings. Most are public-field classes marked Serializable so that serializers
 * read and write them field by field. UserInRadius, NearbyResult, WeaponConfig, WeaponData,
 * FPSDefaults, PlayerLocationData and DroneConfig are not marked. Most of the logic is in DataHit,
 * which packs one hit into a single int array addressed by DataHitEnum indexes; all its getters
 * and setters share that array.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FenteVel.Entities;
/// <summary>
/// Some model classes for database,
/// </summary>
[Serializable]
public class DataEntities {
    /// <summary>
    /// Match setup shared inside a GameContainer together with the owner's id.
    /// </summary>
    [Serializable]
    public class MatchRules {
        public MatchType matchType;
        public List<Coordinates> respawnPoints;
        /// <summary>
        /// Starts at 10 unless a later assignment or deserialization overwrites it.
        /// </summary>
        public float respawnRadius = 10;
        public long gameplayStartTime;
        public int lobbyCountDownTime;
        public PlaceType placeType;
        /// <summary>
        /// Starts at 10, while gameplayStartTime starts at 0.
        /// </summary>
        public long matchStartTime = 10;
        public int gameID;
    }

    [Serializable]
    public class GameContainer {
        public MatchRules matchRules;
        public string ownerID;
    }

    [Serializable]
    public class Reservation {
        public string ownerID;
        public long createdAt;
        public string username;
    }

    [Serializable]
    public class nearbyUsers {
        public double latitude;
        public double longitude;
        public float radius;
    }

    public class UserInRadius {
        public string userID;
        public float distance;
    }

    public class NearbyResult {
        /// <summary>
        /// Values are typed only as object, so each entry must be cast by the reader.
        /// </summary>
        public Dictionary<string, object> results;
    }

    [Serializable]
    public class LeaderboardUser {
        public int avgScore;
        public int highScore;
        public int matchCount;
        public int score;
        public string userId;
        public string username;
    }

    /// <summary>
    /// createdAt is an int here, while Reservation keeps its createdAt as a long.
    /// </summary>
    [Serializable]
    public class UserPublic {
        public int createdAt;
        public int experience;
        public bool hasInceptor;
        public int level;
        public int matchCount;
        public bool online;
        public MStats stats;
        public string thumbnail;
        public string username;
    }

    [Serializable]
    public class MStats {
        public CStats assault;
        public CStats engineer;
        public CStats medic;
        public CStats sniper;
    }

    /// <summary>
    /// Accuracy is kept as two raw counters, not as a precomputed ratio.
    /// </summary>
    [Serializable]
    public class CStats {
        public int accuracyCount;
        public int accuracyTotal;
        public int deathCount;
        public int killCount;
        public int matchCount;
        public int winCount;
    }

    /// <summary>
    /// Hits need to be sent as compressed arraylist
    /// </summary>
    [Serializable]
    public class DataHit {
        /// <summary>
        /// Packed hit fields, each at the index given by its DataHitEnum value; null means no
        /// setter has run and no array was passed in.
        /// </summary>
        public int[] data;

        public DataHit(int[] data) {
            this.data = data;
        }

        /// <summary>
        /// Each getter returns -1 when the array is null, so a stored -1 cannot be told apart from
        /// a missing array. A non-null array shorter than the needed index throws
        /// IndexOutOfRangeException.
        /// </summary>
        public int getShooterID() {
            if (data != null)
                return data[(int)DataHitEnum.SHOOTER_ID];
            return -1;
        }

        public int getTargetID() {
            if (data != null)
                return data[(int)DataHitEnum.TARGET_ID];
            return -1;
        }

        public int getGameID() {
            if (data != null)
                return data[(int)DataHitEnum.MATCH_ID];
            return -1;
        }

        public int getTargetTeam() {
            if (data != null)
                return data[(int)DataHitEnum.TARGET_TEAM];
            return -1;
        }

        public int getTargetDeathCount() {
            if (data != null)
                return data[(int)DataHitEnum.TARGET_DEATH_COUNT];
            return -1;
        }

        public int getTargetLife() {
            if (data != null)
                return data[(int)DataHitEnum.TARGET_LIFE];
            return -1;
        }

        public int getDamage() {
            if (data != null)
                return data[(int)DataHitEnum.DAMAGE];
            return -1;
        }

        /// <summary>
        /// Each setter allocates an 8-element array on first use. After any one setter runs, the
        /// fields not yet set read as 0 rather than -1.
        /// </summary>
        public void setShooterID(int shooterID) {
            if (data == null) {
                data = new int[8];
            }
            data[(int)DataHitEnum.SHOOTER_ID] = shooterID;
        }

        public void setTargetID(int targetID) {
            if (data == null) {
                data = new int[8];
            }
            data[(int)DataHitEnum.TARGET_ID] = targetID;
        }

        public void setGameID(int gameID) {
            if (data == null) {
                data = new int[8];
            }
            data[(int)DataHitEnum.MATCH_ID] = gameID;
        }

        public void setTargetTeam(Team targetTeam) {
            if (data == null) {
                data = new int[8];
            }
            // The Team value is stored as its underlying int.
            data[(int)DataHitEnum.TARGET_TEAM] = (int)targetTeam;
        }

        public void setTargetDeathCount(int targetDeathCount) {
            if (data == null) {
                data = new int[8];
            }
            data[(int)DataHitEnum.TARGET_DEATH_COUNT] = targetDeathCount;
        }

        public void setDamage(int damage) {
            if (data == null) {
                data = new int[8];
            }
            // Only setDamage grows the array. If DAMAGE's index lies past the end, either of the
            // fresh 8-element array or of a shorter array passed to the constructor, Array.Resize
            // extends it to index + 1 and keeps the values already there.
            if (data.Length <= (int)DataHitEnum.DAMAGE) {
                Array.Resize(ref data, (int)DataHitEnum.DAMAGE + 1);
            }
            data[(int)DataHitEnum.DAMAGE] = damage;
        }

    }


    [Serializable]
    public class DataHitAbility {
        /// <summary>
        /// Carries the whole ability object along with the id of the player it affected.
        /// </summary>
        public PlayerAbility playerAbility;
        public int targetID;

        public DataHitAbility(PlayerAbility playerAbility, int targetID) {
            this.playerAbility = playerAbility;
            this.targetID = targetID;
        }
    }


    /// <summary>
    /// WeaponType is a raw int here; WeaponData holds the same stats with the WeaponType enum and
    /// adds WeaponName.
    /// </summary>
    public class WeaponConfig {
        public int Damage;
        public int LedIntensity;
        public string LedIntensityIntervals;
        public int MagazineCapacity;
        public int MaxAmmoCount;
        public int WeaponType;
    }

    public class WeaponData {
        public int MaxAmmoCount;
        public int MagazineCapacity;
        public int Damage;
        public int LedIntensity;
        public string LedIntensityIntervals;
        public WeaponType WeaponType;
        public string WeaponName;
    }

    public class FPSDefaults {
        public List<PlayerClass> playerClasses;
        public List<WeaponData> playerWeapons;
        public List<PlayerAbility> playerAbility;
        public int matchCountdown;
        /// <summary>
        /// Starts at 100000, while matchCountdown starts at 0.
        /// </summary>
        public int matchDuration = 100000;
    }

    /// <summary>
    /// Pairs a numeric player id with a position.
    /// </summary>
    public class PlayerLocationData {
        public int playerID;
        public Coordinates coordinates;

        public PlayerLocationData(int playerID, Coordinates coordinates) {
            this.playerID = playerID;
            this.coordinates = coordinates;
        }
    }

    /// <summary>
    /// Tuning values for a drone: idle and charge durations, idle and attack movement speeds and
    /// offsets, distances, life and shield caps, attack value and the score, clip and health
    /// rewards.
    /// </summary>
    public class DroneConfig {
        public float idleDuration;
        public float chargeDuration;

        public float idleXSpeed;
        public float idleYSpeed;
        public float aroundPlayerSpeed;
        public float idleXOffset;
        public float idleYOffset;
        public float maxZOffset;
        public float maxYOffset;
        public float baseZDistance;
        public float baseYDistance;
        public int maxLife;
        public int maxShield;
        public int scoreRewards;
        public int clipRewards;
        public int healthRewards;
        public int attackValue;
        public float attackAroundPlayerSpeed;
        public float attackYOffset;
        public float attackYSpeed;
        public float attackZOffset;
        public float attackZSpeed;
    }
}
