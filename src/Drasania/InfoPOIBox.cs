/*
 * Fills the small place popup with the building's name and its stored coins and energy, moves the
 * box to the up or down anchor depending on which half of the screen the place is in, and centres
 * the camera on it.
 */
using UnityEngine;

namespace DrasaNia
{
	public class InfoPOIBox : GameBehaviour
	{
		public UILabel nameLabel;
		public UI2DSprite icon;
		public UILabel CurrentValueEnergy;
		public UILabel CurrentValueCoin;
		public UIWidget up;
		public UIWidget down;

		public void Init (BuildingData poiData)
		{
			StructureCategoryData categoryMatch = GUIManager.SearchPOICategoryData (poiData);

			// Exact type checks: a type other than these two leaves the name label unchanged.
			if (poiData.GetType() == typeof(PointOfInterestData)) {
				PointOfInterestData newData = (PointOfInterestData)poiData;
				nameLabel.text = "Place info: " + newData.subCategory.getPointOfInterestSubCategoryName();
			} else if (poiData.GetType() == typeof(StructureData)) {
				StructureData newData = (StructureData)poiData;
				nameLabel.text = "Place info: " + newData.category.getStructureCategoryName();
			}
			
			CurrentValueCoin.text = poiData.coins.ToString ();
			CurrentValueEnergy.text = poiData.energy.ToString ();

			Vector3 worldPosition = Game.GetUnityPosition (poiData.geoLocation);

			// A place below mid-screen, for example at y 200 on a 1080-pixel screen, takes the up
			// anchor.
			if (GUIManager.mapCamera.WorldToScreenPoint (worldPosition).y < Screen.height / 2) {
				transform.position = up.transform.position;
			} else {
				transform.position = down.transform.position;
			}

			CameraControlButtonMethods cameraFocus = FindObjectOfType<CameraControlButtonMethods>();
			cameraFocus.SetCameraToFocus(worldPosition);
		}
	}
}
