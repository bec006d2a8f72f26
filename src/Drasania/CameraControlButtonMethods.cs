using UnityEngine;

namespace DrasaNia
{
	/// <summary>The map camera's buttons: focusing the camera over a point of the map.</summary>
	public class CameraControlButtonMethods : GameBehaviour
	{
		public void SetCameraToFocus(Vector3 position)
		{
			Transform cam = GUIManager.mapCamera.transform;
			cam.position = new Vector3(position.x, cam.position.y, position.z);
		}
	}
}
