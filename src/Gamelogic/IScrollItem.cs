namespace Gamelogic
{
	/// <summary>
	/// An item of a recycling list: it shows the data it is fed.
	/// </summary>
	public interface IScrollItem<T> where T : IScrollItemData
	{
		void FeedData (T itemData);
	}
}
