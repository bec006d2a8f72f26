using UnityEngine;

namespace Gamelogic
{
	/// <summary>
	/// Simple example of how an IScrollItemData should use data.
	/// </summary>
	public class TestItemData : IScrollItemData
	{
		/// <summary>
		/// Position of this entry in the data list.
		/// </summary>
		public int Index { get; private set; }
		public string teamName;

		public TestItemData (int index, string teamName)
		{
			Index = index;
			this.teamName = teamName;
		}
	}
}
