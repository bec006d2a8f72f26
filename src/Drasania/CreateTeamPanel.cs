namespace DrasaNia
{
	/// <summary>The panel where a player founds a team of their faction.</summary>
	public class CreateTeamPanel : GameBehaviour
	{
		public Faction faction;

		public void Init(Faction faction)
		{
			this.faction = faction;
			gameObject.SetActive(true);
		}
	}
}
