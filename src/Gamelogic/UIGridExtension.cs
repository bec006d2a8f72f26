using System.Collections.Generic;
using System;
using UnityEngine;

namespace Gamelogic
{
	/// <summary>
	/// This class inherits UIGrid, because we want the Mono Behaivour of this class but we need some methods to do the dynamic load of the grid.
	/// </summary>
	[RequireComponent (typeof(UIGridController))]
	public class UIGridExtension : UIGrid
	{
			
		private UIGridController uiGridController;
		private List<IScrollItemData> scrollItemsData;

		/// <summary>
		/// Needed event to set the data load as a feedback loop to a list.
		/// </summary>
		[HideInInspector]
		public event Func<List<IScrollItemData>> onLoadFeedData;

		/// <summary>
		/// Initializes the data of the list when the UIGrid starts.
		/// </summary>
		protected override void Start ()
		{
			uiGridController = GetComponent<UIGridController> ();
			// The data must be loaded and the slots made before base.Start lays out the grid.
			LoadFeedData ();
			uiGridController.Init (scrollItemsData); 
			base.Start ();
			enabled = true;
		}

		/// <summary>
		/// Updates the UIGrid frame to frame and lets the controller reposition the items.
		/// </summary>
		protected override void Update ()
		{
			base.Update (); 
			// UIGrid turns itself off after a layout; turning it back on keeps Update, and so the
			// recycling, running each frame.
			enabled = true;
			uiGridController.SetItemPositions (scrollItemsData);
		}

		/// <summary>
		/// Loads the data of the list, a feedback loop to the item's data generated.
		/// </summary>
		private void LoadFeedData ()
		{
			// With several handlers attached, only the last handler's list is kept.
			if (onLoadFeedData != null) {
				scrollItemsData = onLoadFeedData ();

			} else {
				Application.Quit ();
				// Without a data source the grid cannot start, and the exception stops Start here.
				throw new NullReferenceException ("The onLoadFeedData event is null so there is no data to show, you must specify the correct amount of data for this components to work.");
			}
		}
	}
}
