/*
 * Fills the team-joining screen for a city. It applies the faction look, then lists only the teams
 * whose faction matches the player's, or shows a no-teams message and hides the list.
 */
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
            // The look is applied before the branch, so it changes even when no teams are found.
            GetComponent<FactionLookSetter>().UpdateFactionLook(faction);

            // The count is of the teams after the faction filter, so an empty list is never shown.
            var factionTeams = teams.Where(t => t.faction == GameManager.PlayerData.Faction).ToList();
            if (factionTeams.Count > 0)
            {
                subTitle.text = "FOUND THESE TEAMS IN " + city;
                // The list object is turned back on here because the empty case turns it off, and
                // a later call may find teams.
                teamScrollList.gameObject.SetActive(true);
                Console.Log(ConsoleMessageType.Game, GameManager.PlayerData.Faction.ToString());
                // Only show teams in the same faction
                teamScrollList.Init(factionTeams);
            }
            else
            {
                subTitle.text = "No teams found in your area";
                teamScrollList.gameObject.SetActive(false);
            }
        }
    }
}
