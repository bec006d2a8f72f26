/*
 * Copies the player's coins, energy cores, iridium cores, thumbnail and username onto the header
 * every frame, so the header follows playerData changes without any event.
 */
using UnityEngine;

public class UIHeaderPage : MonoBehaviour
{
	public UILabel coins;

	public UILabel energy;

	public UILabel iridium;

	public UI2DSprite thumbnail;

	public UILabel username;

	private void Update()
	{
		coins.text = GlobalGameManager.player.playerData.coins.ToString();
		energy.text = GlobalGameManager.player.playerData.energyCores.ToString();
		iridium.text = GlobalGameManager.player.playerData.iridiumCores.ToString();
		thumbnail.sprite2D = GlobalGameManager.player.playerData.thumbnail;
		username.text = GlobalGameManager.player.playerData.username;
	}
}
