/*
 * Holds one raid event for sending. ToResources copies the coin and energy counts into a new
 * Resources object, and ToJSONString builds the message laid out in the comment above it, with
 * "raid" fixed as the activity type.
 */
using SimpleJSON;
using Resources = DrasaNia.Resources;

namespace DrasaNia
{
    public class PubnubRaidData
    {
        public string areaID;
        public RaidEventType raidEventType;
        public int coin;
        public int energy;
        public string raiderID;

        public Resources ToResources()
        {
            Resources resources = new Resources();
            resources.coins = coin;
            resources.energy = energy;
            return resources;
        }

        //JSON format for sending data to pubnub:
        // { 
        //    raiderId : raiderID,
        //    areaId: areaID,
        //    status: status, (completed, started, cancelled)
        //    resources: { 
        //        coin: coin,
        //        energy: energy
        //    }
        //    activityType: raid
        // }
        public string ToJSONString()
        {
            JSONNode json = new JSONClass();
            json ["raiderId"] = raiderID;
            json ["areaId"] = areaID;
            // The status is the enum name in lower case, so a member named Completed would be sent
            // as "completed".
            json ["status"] = raidEventType.ToString().ToLower();
            json ["resources"] = new JSONClass();
            // The resource counts are assigned as strings, so a coin count of 25 goes out as "25".
            json ["resources"] ["coin"] = coin.ToString();
            json ["resources"] ["energy"] = energy.ToString();
            json ["activityType"] = "raid";
            return json.ToString(string.Empty);
        }
    }
}
