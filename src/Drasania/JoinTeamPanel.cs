using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DrasaNia
{
    public class JoinTeamPanel : GameBehaviour
    {
        public UILabel                                                             subTitle;
        public TeamScrollList teamScrollList;

        public void Init                       (string             city,
                                                List<TeamData>     teams,
                                                Faction            faction)
        {
            GetComponent<FactionLookSetter>().UpdateFactionLook(faction);

            // The count is of all teams, before the faction filter, so the list can be shown yet
            // empty.
            if (teams.Count > 0)
            {
                subTitle.text = "FOUND THESE TEAMS IN " + city;
                teamScrollList.gameObject.SetActive(true);
                Console.Log(ConsoleMessageType.Game, GameManager.PlayerData.Faction.ToString());
                // Only show teams in the same faction
                teamScrollList.Init(teams.Where(t => t.faction == GameManager.PlayerData.Faction));
            }
            else
            {
                subTitle.text = "No teams found in your area";
                teamScrollList.gameObject.SetActive(false);
            }
        }
    }
}
