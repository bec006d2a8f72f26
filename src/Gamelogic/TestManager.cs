using System.Collections.Generic;

namespace Gamelogic
{
	/// <summary>
	/// Example of how to use a UIGridExtension adding the OnLoadData event.
	/// </summary>
	public class TestManager : GLMonoBehaviour
	{
		public UIGridExtension uiGridExtension;
		/// <summary>
		/// Number of entries made; it must be at least the grid's gridItems.
		/// </summary>
		public int testItem;

		public void Awake ()
		{
			// Subscribed in Awake so the handler is in place before the grid's Start asks for
			// data.
			uiGridExtension.onLoadFeedData += TestFeedData;
		}

		private List<IScrollItemData> TestFeedData ()
		{
			List<IScrollItemData> scrollItemsData = new List<IScrollItemData>();
			for (int i = 0; i < testItem; i++) {
				scrollItemsData.Add (new TestItemData (i ,i.ToString ()));
			};

			return scrollItemsData;
		}
	}
}
