/*
 * Bundles what one bounding-box query yields: human and evolved areas, buildings, a grid, and bank
 * details keyed by string.
 */
using System.Collections.Generic;

namespace DrasaNia
{
    public class BoundingBoxData
    {
        public List<Area> humanAreas;
        public List<Area> evolvedAreas;
        public List<BuildingData> buildings;//both POI and structures

        public DictionaryGrid grid;

        public IDictionary<string, BankDetails> bankDetails;
    }
}
