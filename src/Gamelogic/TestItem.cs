using UnityEngine;

namespace Gamelogic
{
	/// <summary>
	/// Simple example of how an IScrollItem's should receive and show the data.
	/// </summary>
	public class TestItem : ScrollItem
	{
		public UILabel teamName;

		public override void FeedData (IScrollItemData itemData)
		{
			// The cast throws unless the grid is fed TestItemData.
			TestItemData data = (TestItemData)itemData;
			teamName.text = data.teamName;
		}
	}
}
