using UnityEngine;

namespace Gamelogic
{
	/// <summary>
	/// Base Class for any item that inherits this class, it's the needed class for any class that uses a UIGridExtension and UIGridController.
	/// </summary>
	public class ScrollItem : MonoBehaviour, IScrollItem<IScrollItemData>
	{
		/// <summary>
		/// Method needed by the UIGridController to feed the item's data.
		/// </summary>
		public virtual void FeedData (IScrollItemData itemData)
		{
		}
	}
}
