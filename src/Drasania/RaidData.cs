/*
 * Builds raid state from a backend JSON reply. The string overload parses the text and steps into
 * "result". The node overload also unwraps "result" if it is still present, so a node can be
 * passed either wrapped or already unwrapped.
 */
using System;
using UnityEngine;
using SimpleJSON;

namespace DrasaNia
{
    [System.Serializable]
    public class RaidData
    {
        public string id;
        public int coinRate;
        public int energyRate;
        public bool isBeingRaided;


        public static RaidData FromJson(string json)
        {
            return FromJson(JSON.Parse(json)["result"]);
        }
        public static RaidData FromJson(JSONNode jsonData)
        {

            if (jsonData.HasKey("result"))
            {
                jsonData = jsonData["result"];
            }

            // A node that has "attackEnd" is treated as a finished raid: the two rates come from
            // "resourceStolen" and isBeingRaided is false. Otherwise the raid is still running,
            // both rates are 0, and only the ID is read.
            bool cancelled = jsonData.HasKey("attackEnd"); 
            if (cancelled)
            {
                JSONNode resourcesLooted = jsonData["resourceStolen"];
                return new RaidData()
                {
                    id = (string)jsonData["_id"],
                    coinRate = resourcesLooted["coin"].AsInt,
                    energyRate = resourcesLooted["energy"].AsInt,
                    isBeingRaided = false,
                };
            }
            else
            {
                return new RaidData()
                {
                    id = (string)jsonData["_id"],
                    coinRate = 0,
                    energyRate = 0,
                    isBeingRaided = true,
                };
            }
        }
    }
}
