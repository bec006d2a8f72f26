namespace Gamelogic
{
	/// <summary>
	/// The data of one entry of a recycling list, fed to the ScrollItem that shows it.
	/// </summary>
	public interface IScrollItemData
	{
	}
}
