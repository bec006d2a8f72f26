/*
 * Extends the base building data with a category and a sub-category, both derived from the same
 * integer at properties.category in the JSON.
 */
using System;
using SimpleJSON;
using DrasaNia;
using UnityEngine;
using Random = UnityEngine.Random;

public class PointOfInterestData : BuildingData
{
	public DrasaNia.PointOfInterestCategory category;
	public DrasaNia.PointOfInterestSubCategory subCategory;

	public PointOfInterestData(JSONNode json) :
        base(json)
	{
		var properties = json["properties"];
		this.category = DrasaNia.PointOfInterestCategoryExtensions.IntToCategory(properties["category"].AsInt);
		this.subCategory = DrasaNia.PointOfInterestCategoryExtensions.IntToSubCategory(properties["category"].AsInt);
	}
}
