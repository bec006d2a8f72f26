using System.Collections.Generic;
using System;
using UnityEngine;

namespace Gamelogic
{
	/// <summary>
	/// This is the controller of the grid, that position and update data of the items.
	/// </summary>
	public class UIGridController : GLMonoBehaviour
	{
		/// <summary>
		/// Number of slots shown at once.
		/// </summary>
		public int gridItems = 1;

		public GameObject fatherPanel;

		public ScrollItem prefabItem;

		private List<ScrollItem> itemList;

		private int totalItems;

		private float topPosition;

		private float bottomPosition;

		private float repositionPoint;

		private int dataListSize;

		private int indexPosition;

		/// <summary>
		/// Allows the UIGridExtension to know if the have passed the limit up.
		/// </summary>
		public bool CanScrollUp {
			get {
				// False once the last slot shows the last entry; with 20 entries and 7 slots it
				// stops at index 13.
				return !(((indexPosition + totalItems)) == dataListSize);
			}
		}

		/// <summary>
		/// Allows the UIGridExtension to know if the have passed the limit down.
		/// </summary>
		public bool CanScrollDown {
			get {
				// Scrolling down needs an index of at least 1, so it stops once the index is back
				// to 0.
				return (indexPosition > 0);
			}
		}

		/// <summary>
		/// Initializes the list, the attached item's panels and allows to set the anchors's correctly.
		/// </summary>
		/// <param name="scrollItemsData">Data to feed the items's.</param>
		public void Init (List<IScrollItemData> scrollItemsData)
		{
			itemList = new List<ScrollItem> ();
			indexPosition = 0;
			dataListSize = scrollItemsData.Count;
			// Up to two spare slots beyond the visible ones; 5 visible with 20 entries gives 7
			// slots, and with 6 entries gives 6.
			int dataBuffer = (dataListSize - gridItems);
			dataBuffer = Mathf.Clamp (dataBuffer, 0, 2);
			totalItems = gridItems + dataBuffer;

			for (int i = 0; i < totalItems; i++) {
				ScrollItem item = Instantiate<ScrollItem> (prefabItem, gameObject);
				var uiSprite = item.GetComponent<UI2DSprite> ();
				if (uiSprite == null) {
					Debug.LogWarning (string.Format ("Your items prefab doesn't have a {0} NGUI Component, this means that they won't be Anchored.", typeof(UI2DSprite).Name));
				} else {
					uiSprite.SetAnchor (fatherPanel.transform);
					uiSprite.topAnchor = new UIRect.AnchorPoint (0.0f);
					uiSprite.bottomAnchor = new UIRect.AnchorPoint (0.0f);
				}
				itemList.Add (item);
			}

			UpdateData (scrollItemsData);
		}

		/// <summary>
		/// Set the items's positions up and down depending if it's out of the top or bottom of the frame.
		/// </summary>
		/// <param name="scrollItemsData">Data to feed the items's.</param>
		public void SetItemPositions (List<IScrollItemData> scrollItemsData)
		{
			if (CanScrollUp || CanScrollDown) {
				CheckFeedData (scrollItemsData);

				// The first call records the reference heights while top and bottom are still
				// equal.
				SetTopBottomPosition ();	

				// Returns here while the recorded heights are still equal.
				if (!SetTopBottomPosition ())
					return;
		
				// Reads the third slot, so the list must hold at least three slots.
				var firsItem = itemList [2];

				// When the third slot reaches the recorded top, the top slot is moved to the
				// bottom.
				if ((firsItem.transform.position.y >= topPosition)) {
					ScrollUpItemList (scrollItemsData);

				} else if ((itemList [itemList.Count - 3].transform.position.y <= bottomPosition)) {
					ScrollDownItemList (scrollItemsData);

				}
				
			}
		}

		/// <summary>
		/// Method of how the positions and data should be changed when the user scrolls up.
		/// </summary>
		/// <param name="scrollItemsData">Data to feed the items's.</param>
		public void ScrollUpItemList (List<IScrollItemData> scrollItemsData)
		{
			if (!CanScrollUp)
				return;

			ScrollItem firstItem = itemList [0];
			// The grid moves to where the second slot was, so rows stay in place after the first
			// slot goes to the end. The height is kept for scrolling down.
			repositionPoint = itemList [1].transform.position.y;
			gameObject.transform.SetY (repositionPoint);
			// Sibling order follows itemList, so the grid lays out rows in data order.
			firstItem.gameObject.transform.SetAsLastSibling ();
			itemList.RemoveAt (0);
			itemList.Add (firstItem);
			indexPosition++;
			UpdateData (scrollItemsData);
		}

		/// <summary>
		/// Method of how the positions and data should be changed when the user scrolls down.
		/// </summary>
		/// <param name="scrollItemsData">Data to feed the items's.</param>
		public void ScrollDownItemList (List<IScrollItemData> scrollItemsData)
		{
			if (!CanScrollDown)
				return;

			int index = (itemList.Count - 1);
			ScrollItem lastItem = itemList [index];
			// Uses the height saved by the last upward scroll; an index above 0 means at least one
			// happened.
			gameObject.transform.SetY (repositionPoint);
			lastItem.gameObject.transform.SetAsFirstSibling ();
			itemList.RemoveAt (index);
			itemList.Insert (0, lastItem);
			indexPosition--;
			UpdateData (scrollItemsData);
		}

		/// <summary>
		/// Little check if the data corresponds to the grid length.
		/// </summary>
		/// <param name="scrollItemsData">Data to feed the items's.</param>
		private void CheckFeedData (List<IScrollItemData> scrollItemsData)
		{
			// Fewer entries than visible slots stops the grid with an exception.
			if (scrollItemsData.Count < gridItems) {
				Application.Quit ();
				throw new IndexOutOfRangeException ("The list of item data is minor than the expected grid items. The amount of data given must be equal or bigger than the grid items shown.");
			}
		}

		/// <summary>
		/// Set the positions connected to the top and the bottom of the first and last gameobjects.
		/// </summary>
		private bool SetTopBottomPosition ()
		{
			// Equal heights mean nothing is recorded yet; both start at 0.
			if (topPosition != bottomPosition)
				return true;
			topPosition = itemList [0].transform.position.y;
			// Bottom comes from the last visible slot and not from a spare one.
			bottomPosition = itemList [(gridItems - 1)].transform.position.y;
			return false;
		
		}

		/// <summary>
		/// When the item have a visibly change, this method updates the feed data to the item.
		/// </summary>
		/// <param name="scrollItemsData">Data to feed the items's.</param>
		private void UpdateData (List<IScrollItemData> scrollItemsData)
		{
			// Slot i shows entry indexPosition + i, so the data must cover every slot from the
			// current index.
			int index = indexPosition;
			foreach (ScrollItem item in itemList) {
				item.FeedData (scrollItemsData [index]);
				index++;
			}
		}
	}
}
