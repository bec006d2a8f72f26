using DrasaNia;
using UnityEngine;

namespace DrasaNia
{
	/// <summary>
	/// Player structure on the map; it uses the same click gating as PointOfInterest but opens the
	/// structure popup.
	/// </summary>
	public class Structure : Building
	{
		public StructureCategory category;

		public StructureCategory Category
		{
			get {return category;}
			private set{  category = value;}
		}

		public int CategoryID
		{
			get{ return (int)Category;}
		}

		/// <summary>
		/// Tutorial gating uses the POI id check, so structures follow the same tutorial whitelist.
		/// </summary>
		public void OnClick()
		{
			Console.Log(ConsoleMessageType.GUI , "Building.OnClick");
			Console.Log(ConsoleMessageType.Flow, Game.GameStarted + " " + GameManager.GameMode);
			if (!Game.GameStarted)
				return;
			if (GameManager.GameMode == GameMode.None)
				return;
			if (GameManager.GameMode == GameMode.Tutorial)
			{
				if (!TutorialManager.CanClickOnPOI(this.PointOfInterestID))
				{
					return;
				}
			}

			var mapIconScript = GetComponent<MapIconAnimator>();
			if (mapIconScript == null)
			{
				// If there isn't map icon script, we need to create one
				// That manages the animation and POI interaction
				Game.ShowAnimatedStructure(this.PointOfInterestID,this.transform.position, category, this.gameObject, this.BuildingColor, this.BuildingIcon);
			}
			else if (GUIManager.CurrentSelectedMapIcon != mapIconScript)
			{
				//If there is already another POI icon selected, deselect and show this one
				Game.OnStructureClick(this.PointOfInterestID, this.transform.position, mapIconScript);
			}
			else
			{
				//If this POI is already the selected one, we hide the popup
				GUIManager.HidePopupIfPossible();
			}
		}

	}
}
