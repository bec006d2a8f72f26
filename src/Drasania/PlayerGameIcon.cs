/*
 * Shows one player on the map with a faction icon. Clicks open that player's message box when the
 * game allows it. While IsAnimating is set, the icon glides toward ReportedPosition and carries
 * along any info popup that follows this player.
 */
using System;
using Gamelogic;
using UnityEngine;

namespace DrasaNia
{
	public class PlayerGameIcon : GameBehaviour
	{
	    public Renderer                                                                        icon;

	    public PlayerData                                                                      PlayerData { get; private set; }
	    public bool                                                                            IsAnimating { get; set; }
	    public Vector3                                                                         ReportedPosition { get; set; }

		public void Init(PlayerData playerData)
		{
		    PlayerData                                                                         = playerData;
		    icon.material.mainTexture                                                          = playerData.Faction.PlayerIcon();
		    IsAnimating                                                                        = false;
		}

		public void OnClick()
		{
		    Console.Log(ConsoleMessageType.GUI, "PlayerIcon.OnClick");

		    // Clicks before the game starts or with no game mode are ignored; in the tutorial,
		    // TutorialManager must allow player clicks.
		    if (!Game.GameStarted) return;
		    if (GameManager.GameMode == GameMode.None) return;

		    if (GameManager.GameMode == GameMode.Tutorial)
		    {
		        if (TutorialManager.CanClickOnPlayer())
		        {
		            OnPlayerClick();
		        }
		    }
		    else
		    {
		        OnPlayerClick();
		    }
		}

		public void Update()
		{
		    if (!IsAnimating) return;
		    // Moves a tenth of the remaining distance each frame: 10 units away becomes 9, then
		    // 8.1. The speed therefore depends on frame rate, and the icon only nears the target.
		    transform.position                                                                         = Vector3.Lerp(transform.position, ReportedPosition, 0.1f);
		    if (GUIManager.gameInfoPopupBoxes.followPlayerId == PlayerData.ID)
		    {
		        GUIManager.PositionOver3D(GUIManager.gameInfoPopupBoxes.playerBox, transform.position);
		    }
		}

		private void OnPlayerClick()
		{
		    GUIManager.ShowPlayerMessageBox(PlayerData, transform.position);
		}
	}
}
