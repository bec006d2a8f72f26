/*
 * Team list row that shows the name, member count and avatar and wires the row's button to a join
 * callback. The icon is left unchanged when no avatar matches the given name.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace DrasaNia
{
    public class TeamItem : GameBehaviour
    {
        public ListButton listButton;
        public UILabel teamCountLabel;
        public UI2DSprite teamIcon;
        public UILabel teamNameLabel;

        public void Init(string teamName, int teamCount, string teamIcon, Action onJoinButtonClicked)
        {
            teamNameLabel.text = teamName;
            teamCountLabel.text = "Members: " + teamCount;
            var icon = GUIManager.GetAvatar(teamIcon);
            if (icon != null)
            {
                this.teamIcon.sprite2D = icon;
            }
            listButton.Init(onJoinButtonClicked);
        }
    }
}
