namespace DrasaNia
{
	/// <summary>Gives a panel the look of a faction: its colour on the panel's widget.</summary>
	public class FactionLookSetter : GameBehaviour
	{
		public void UpdateFactionLook(Faction faction)
		{
			UIWidget widget = GetComponent<UIWidget>();
			if (widget != null)
				widget.color = faction.FactionColor();
		}
	}
}
