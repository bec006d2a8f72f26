/*
 * Fills the popup for the player's own area with id, free slots, energy and coins, places it on
 * the up or down anchor by screen half, focuses the camera if a controller exists, and logs energy
 * then coins to the game console.
 */
using UnityEngine;

namespace DrasaNia
{
	public class InfoYourAreaBox : GameBehaviour
	{
		public UILabel areaId;
		public UILabel CurrentValueEnergy;
		public UILabel CurrentValueCoin;
		public UILabel slotsAvailabe;
		public UIWidget up;
		public UIWidget down;

		public void Init (Area areaData)
		{
			slotsAvailabe.text = areaData.slotsLeft.ToString ();
			areaId.text = string.Format ("#{0}", areaData.id);
			CurrentValueEnergy.text = areaData.energy.ToString();
			CurrentValueCoin.text = areaData.coins.ToString();

			Vector3 worldPosition = Game.GetUnityPosition (areaData.geoLocation);

			// A point in the lower half of the screen, for example y 400 of 1080, selects the up
			// anchor.
			if (GUIManager.mapCamera.WorldToScreenPoint (worldPosition).y < Screen.height / 2) {
				transform.position = up.transform.position;
			} else {
				transform.position = down.transform.position;
			}

			CameraControlButtonMethods cameraFocus = FindObjectOfType<CameraControlButtonMethods>();

			if (cameraFocus != null) {
				cameraFocus.SetCameraToFocus(worldPosition);
			}
			Console.Log(ConsoleMessageType.Game, areaData.energy.ToString(), null);
			Console.Log(ConsoleMessageType.Game, areaData.coins.ToString(), null);
		}
	}
}
