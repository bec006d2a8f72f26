/// <summary>
/// Per-player life and death counters, together with the default values they can be reset to.
/// </summary>
public class InceptorConfigData
{
	public int PlayerId;

	public int GameId;

	public int TeamId;

	public int DefaultLife;

	public int DefaultDeathCount;

	public int Life;

	public int DeathCount;

	/// <summary>
	/// Life and DeathCount start equal to the defaults.
	/// </summary>
	public InceptorConfigData(int _PlayerId, int _GameId, int _TeamId, int _DefaultLife, int _DefaultDeathCount)
	{
		PlayerId = _PlayerId;
		GameId = _GameId;
		TeamId = _TeamId;
		DefaultLife = _DefaultLife;
		DefaultDeathCount = _DefaultDeathCount;
		ResetLifeAndDeathCount();
	}

	public void ResetLifeAndDeathCount()
	{
		Life = DefaultLife;
		DeathCount = DefaultDeathCount;
	}
}
