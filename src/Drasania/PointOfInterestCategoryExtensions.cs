/*
 * Translates point-of-interest data between integer codes, enum values and strings. Two static
 * tables with the same 27 keys map each code to a broad category and to a specific subcategory.
 * IntToCategory and IntToSubCategory read these tables and fall back to Other for unknown codes.
 * Parse and ToDataString handle lowercase category names, and getPointOfInterestSubCategoryName
 * produces display labels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DrasaNia {
	public static class PointOfInterestCategoryExtensions {
		/// <summary>
		/// Several codes share one category: for example, 23 through 29 and 12 all map to Energy,
		/// and only SubCategories tells them apart. A new code must be added to both tables, or one
		/// lookup will fall back to Other.
		/// </summary>
		public static readonly Dictionary<int,PointOfInterestCategory> Categories = new Dictionary<int,PointOfInterestCategory>() {
			{ 46, PointOfInterestCategory.Bank },
			{ 47, PointOfInterestCategory.Bank },
			{ 19, PointOfInterestCategory.Research },
			{ 22, PointOfInterestCategory.Research },
			{ 11, PointOfInterestCategory.Research },
			{ 23, PointOfInterestCategory.Energy },
			{ 24, PointOfInterestCategory.Energy },
			{ 25, PointOfInterestCategory.Energy },
			{ 26, PointOfInterestCategory.Energy },
			{ 27, PointOfInterestCategory.Energy },
			{ 28, PointOfInterestCategory.Energy },
			{ 12, PointOfInterestCategory.Energy },
			{ 30, PointOfInterestCategory.LifeRegeneration },
			{ 31, PointOfInterestCategory.LifeRegeneration },
			{ 32, PointOfInterestCategory.LifeRegeneration },
			{ 33, PointOfInterestCategory.LifeRegeneration },
			{ 34, PointOfInterestCategory.LifeRegeneration },
			{ 29, PointOfInterestCategory.Energy },
			{ 14, PointOfInterestCategory.Communication },
			{ 161, PointOfInterestCategory.Transport },
			{ 162, PointOfInterestCategory.Transport },
			{ 163, PointOfInterestCategory.Transport },
			{ 164, PointOfInterestCategory.Transport },
			{ 165, PointOfInterestCategory.Transport },
			{ 166, PointOfInterestCategory.Transport },
			{ 167, PointOfInterestCategory.Transport },
			{ 168, PointOfInterestCategory.Transport }
		};

		/// <summary>
		/// Keys match Categories one for one. For example, code 47 yields Bank here in Categories
		/// and Excange in this table.
		/// </summary>
		public static readonly Dictionary<int,PointOfInterestSubCategory> SubCategories = new Dictionary<int,PointOfInterestSubCategory>() {
			{ 46, PointOfInterestSubCategory.Bank },
			{ 47, PointOfInterestSubCategory.Excange },
			{ 19, PointOfInterestSubCategory.College },
			{ 22, PointOfInterestSubCategory.University },
			{ 11, PointOfInterestSubCategory.Library },
			{ 23, PointOfInterestSubCategory.Bar },
			{ 24, PointOfInterestSubCategory.Biergarten },
			{ 25, PointOfInterestSubCategory.Cafe },
			{ 26, PointOfInterestSubCategory.Fastfood },
			{ 27, PointOfInterestSubCategory.Icecream },
			{ 28, PointOfInterestSubCategory.Pub },
			{ 12, PointOfInterestSubCategory.Playground },
			{ 30, PointOfInterestSubCategory.Dentist },
			{ 31, PointOfInterestSubCategory.Doctor },
			{ 32, PointOfInterestSubCategory.HospitalEmergency },
			{ 33, PointOfInterestSubCategory.Hospital },
			{ 34, PointOfInterestSubCategory.Pharmacy },
			{ 29, PointOfInterestSubCategory.Restaurant },
			{ 14, PointOfInterestSubCategory.PostOffice },
			{ 161, PointOfInterestSubCategory.BusStop },
			{ 162, PointOfInterestSubCategory.Fuel },
			{ 163, PointOfInterestSubCategory.Lighthouse },
			{ 164, PointOfInterestSubCategory.Marina },
			{ 165, PointOfInterestSubCategory.RentalCar },
			{ 166, PointOfInterestSubCategory.Subway },
			{ 167, PointOfInterestSubCategory.Station },
			{ 168, PointOfInterestSubCategory.TramStop }
		};

		/// <summary>
		/// Returns the lowercase enum name, so LifeRegeneration gives liferegeneration. Parse
		/// compares input against this form.
		/// </summary>
		public static string ToDataString (this PointOfInterestCategory category) {
			return category.ToString().ToLower();
		}

		/// <summary>
		/// Only bank, coins and energy are recognised, and the comparison is exact and
		/// case-sensitive. Any other string, such as research or Bank, returns Other.
		/// </summary>
		public static PointOfInterestCategory Parse(string categoryName){
			if (PointOfInterestCategory.Bank.ToDataString () == categoryName) {
				return PointOfInterestCategory.Bank;
			} else if (PointOfInterestCategory.Coins.ToDataString () == categoryName) {
				return PointOfInterestCategory.Coins;
			} else if (PointOfInterestCategory.Energy.ToDataString () == categoryName) {
				return PointOfInterestCategory.Energy;
			} else {
				return PointOfInterestCategory.Other;
			}
		}


		/// <summary>
		/// Unknown codes, including negative ones, return Other instead of throwing.
		/// </summary>
		public static PointOfInterestCategory IntToCategory (int n){
			if (Categories.ContainsKey (n)) {
				return Categories [n];
			} else {
				return PointOfInterestCategory.Other;
			}
		}

		public static PointOfInterestSubCategory IntToSubCategory (int n){
			if (SubCategories.ContainsKey (n)) {
				return SubCategories [n];
			} else {
				return PointOfInterestSubCategory.Other;
			}
		}

		/// <summary>
		/// Multi-word subcategories get spaced labels, and Other becomes Unknown. Every other value
		/// returns its enum name unchanged, so Cafe gives Cafe and Excange gives Excange.
		/// </summary>
		public static string getPointOfInterestSubCategoryName(this PointOfInterestSubCategory category){
			switch (category) {
			case PointOfInterestSubCategory.RentalCar:
				return "Car Rental";
			case PointOfInterestSubCategory.HospitalEmergency:
				return "Hospital Emergency";
			case PointOfInterestSubCategory.PostOffice:
				return "Post Office";
			case PointOfInterestSubCategory.TramStop:
				return "Tram Stop";
			default:
				switch(category){
				case PointOfInterestSubCategory.BusStop:
					return "Bus Stop";
				case PointOfInterestSubCategory.Other:
					return "Unknown";
				default:
					return category.ToString();
				}
			}
		}
	}

}
