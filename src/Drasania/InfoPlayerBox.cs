/*
 * Shows a player's nickname and keeps the PlayerData the box was opened for.
 */
using UnityEngine;

namespace DrasaNia
{
	public class InfoPlayerBox : GameBehaviour
	{
		public SizeBarWidget coinBar;
		public SizeBarWidget energyBar;
		public UILabel playerName;
		private PlayerData follow;

		public void Init (PlayerData playerData)
		{
			playerName.text = playerData.nickName;
			follow = playerData;	
		}	
	}
}
