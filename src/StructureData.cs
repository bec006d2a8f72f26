/*
 * Extends the building data with a category mapped from properties.category through IntToCategory
 * and a slot count read from properties.slotsOccupied.
 */
using System;
using SimpleJSON;
using DrasaNia;
using UnityEngine;
using Random = UnityEngine.Random;

public class StructureData : BuildingData
{
	public DrasaNia.StructureCategory category;
	public int areaSlotsToCreate = 0;
	public StructureData(JSONNode json) :
        base(json)
	{
		var properties = json["properties"];
		this.category = DrasaNia.StructureCategoryExtensions.IntToCategory(properties["category"].AsInt);
		this.areaSlotsToCreate = properties ["slotsOccupied"].AsInt;
	}
}
