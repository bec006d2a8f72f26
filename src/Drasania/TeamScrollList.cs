/*
 * Fills a list with one row per team, each of which joins that team by id when clicked, and
 * anchors each row's sides to a shared object when one is set.
 */
using System.Collections.Generic;
using Gamelogic;
using UnityEngine;

namespace DrasaNia
{
    public class TeamScrollList : GameBehaviour
    {
        public GameObject gridRootController;
        public GameObject anchorSetter;

        public TeamItem teamListItemPrefab;

        public void Init(IEnumerable<TeamData> teams)
        {
            foreach (var team in teams)
            {
                var teamListItem = Instantiate(teamListItemPrefab, gridRootController);
                // Copies the loop variable so that each click lambda captures its own team, which
                // matters under older C# rules for capturing foreach variables.
                var teamDataCopy = team;
                teamListItem.Init(
                    team.name,
                    team.memberCount,
                    team.avatarName,
                    () => WWWManager.JoinTeam(teamDataCopy.teamID)
                    );
                SetAnchors(teamListItem);
            }
        }

        private void SetAnchors(TeamItem teamListItem)
        {
            if (anchorSetter == null)
            {
                return;
            }
            var sprite = teamListItem.GetComponent<UI2DSprite>();

            // Insets each row 150 units from the left and right edges of the anchor object.
            sprite.leftAnchor.target = anchorSetter.transform;
            sprite.leftAnchor.absolute = 150;

            sprite.rightAnchor.target = anchorSetter.transform;
            sprite.rightAnchor.absolute = -150;
        }
    }
}
