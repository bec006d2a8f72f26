using System;
using UnityEngine;

/// <summary>
/// Class to wrap the data of a ability launched by a player, this ability will
/// exist in other clients when it is done remotely
/// </summary>
[Serializable]
public class PlayerAbility : ICloneable {
    public string id; //Unique id for this ability, used to retrieve specific abilities
    public Coordinates location;
    public long spawnTime; //Server Timestamp indicating creation time for this ability
    public int duration; // In seconds
    public float radius; // To affect other players
    public int value; // Points, life or clip amount
    public int coolDown; // Time between this ability and the next
    public AbilityType abilityType;
    public string abilityName;
    public int ownerID;

    /// <summary>
    /// This is a shallow copy. Strings are shared, and location is duplicated only if Coordinates
    /// is a struct; otherwise both copies point to one instance.
    /// </summary>
    public object Clone() {
        return this.MemberwiseClone();
    }
}
