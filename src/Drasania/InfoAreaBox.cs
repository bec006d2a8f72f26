/*
 * Fills the area popup with id, energy and coins, places it above or below the area, and asks the
 * camera controller, when one exists, to centre on the area.
 */
using UnityEngine;

namespace DrasaNia
{
	public class InfoAreaBox : GameBehaviour
	{
		public UILabel areaId;
		public UILabel CurrentValueEnergy;
		public UILabel CurrentValueCoin;
		public UIWidget up;
		public UIWidget down;

		public void Init (Area areaData)
		{
			areaId.text = string.Format ("#{0}", areaData.id);
			CurrentValueEnergy.text = areaData.energy.ToString();
			CurrentValueCoin.text = areaData.coins.ToString();

			Vector3 worldPosition = Game.GetUnityPosition (areaData.geoLocation);

			// Screen y grows upward: y 300 on a 1080-pixel screen is below 540, so the box moves
			// to the up anchor's position.
			if (GUIManager.mapCamera.WorldToScreenPoint (worldPosition).y < Screen.height / 2) {
				transform.position = up.transform.position;
			} else {
				transform.position = down.transform.position;
			}

			CameraControlButtonMethods cameraFocus = FindObjectOfType<CameraControlButtonMethods>();

			if (cameraFocus != null) {
				cameraFocus.SetCameraToFocus(worldPosition);
			}
		}
	}
}
