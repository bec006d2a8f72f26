/*
 * Converts structure categories to and from numeric IDs, lower-case data strings and display
 * names. IDs that are not in the table and strings that are not recognised both fall back to
 * StructureCategory.Other.
 */
using System.Collections.Generic;
using DrasaNia;

namespace DrasaNia
{
    public static class StructureCategoryExtensions
    {
        /// <summary>
        /// The table of numeric IDs 500 to 505 that IntToCategory reads; the order of the entries
        /// does not affect lookups.
        /// </summary>
        public static readonly Dictionary<int, StructureCategory> Categories = new Dictionary<int, StructureCategory>()
        {
            {500, StructureCategory.SolarPanel},
            {501, StructureCategory.CryptoMiner},
            {502, StructureCategory.Vault},
            {504, StructureCategory.Warehouse},
			{503, StructureCategory.Armory},
			{505, StructureCategory.EMP}
        };

        /// <summary>
        /// Lower-cases the enum name, so CryptoMiner becomes "cryptominer"; Parse compares its
        /// input against these strings.
        /// </summary>
        public static string ToDataString(this StructureCategory category)
        {
            return category.ToString().ToLower();
        }

        /// <summary>
        /// Does an exact, case-sensitive match against four categories only. The strings "armory"
        /// and "emp", any other text, and null all return Other.
        /// </summary>
        public static StructureCategory Parse(string categoryName)
        {
            if (StructureCategory.SolarPanel.ToDataString() == categoryName)
                return StructureCategory.SolarPanel;
            if (StructureCategory.CryptoMiner.ToDataString() == categoryName)
                return StructureCategory.CryptoMiner;
            if (StructureCategory.Vault.ToDataString() == categoryName)
                return StructureCategory.Vault;
            if (StructureCategory.Warehouse.ToDataString() == categoryName)
                return StructureCategory.Warehouse;
            return StructureCategory.Other;
        }

        public static StructureCategory IntToCategory(int n)
        {
           // For example, 503 gives Armory and 506 gives Other.
           return !Categories.ContainsKey(n) ? StructureCategory.Other : Categories[n];
        }

        public static string getStructureCategoryName(this StructureCategory category)
        {
            // Display names for the categories; Other and any value not listed give "Unknown".
            switch (category)
            {
                case StructureCategory.SolarPanel:
                {
                    return "Solar Panel";
                }
                case StructureCategory.CryptoMiner:
                {
                    return "Crypto Miner";
                }
                case StructureCategory.Vault:
                {
                    return "Vault";
                }
                case StructureCategory.Warehouse:
                {
                    return "Warehouse";
                }
                case StructureCategory.Armory:
                {
                    return "Armory";
                }
				case StructureCategory.EMP:
				{
					return "EMP Shockwave Generator";
				}
                default:
                {
					return "Unknown";
                }
            }
		}
    }
}
