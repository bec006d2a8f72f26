/*
 * Fills a fixed pool of grid items with one structure category each and hides the unused ones.
 * Choosing one hides the panel and sends the category, prices and the area from the last Init call
 * to WWWManager.
 */
using System.Collections.Generic;
using UnityEngine;


namespace DrasaNia
{
	public class POISelectionPanel : GameBehaviour
	{
		public POIGridItem[] children;
		private Area area;

		public void Init(List<StructureCategoryData> items, Area area)
		{
			int count = 0;
			foreach (POIGridItem child in children) {
				child.gameObject.SetActive(false);
			}
			foreach (StructureCategoryData data in items) {
				// Items fill children in list order, so there must be no more items than children.
				children[count].gameObject.SetActive(true);
				children[count].Init(data, this, area);
				count++;
			}
			this.area = area;
		}

		public void AddStructure(StructureCategory category, int coinPrice, int energyPrice)
		{
			gameObject.SetActive(false);
			WWWManager.AddSTRUCTURE(category, coinPrice, energyPrice, area);
		}
		public void Close(){
			gameObject.SetActive(false);
		}
	}
}
