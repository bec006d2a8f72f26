/*
 * Groups areas, bank details and building data into three string-keyed dictionaries, which the
 * constructor creates empty.
 */
namespace DrasaNia
{
  using System.Collections.Generic;

  public class TerritoryData
  {
    private readonly Dictionary<string, Area> areas;
    private readonly Dictionary<string, BankDetails> bankDetails;
    private readonly Dictionary<string, BuildingData> poiData;

    /// <summary>
    /// Getters return the dictionaries themselves, so callers edit entries directly; readonly only
    /// stops the fields being replaced.
    /// </summary>
    public Dictionary<string, Area> Areas { get { return areas; } }
    public Dictionary<string, BankDetails> Details { get { return bankDetails; } }
    public Dictionary<string, BuildingData> POIData { get { return poiData; } }

    public TerritoryData()
    {
      areas = new Dictionary<string, Area>();
      bankDetails = new Dictionary<string, BankDetails>();
      poiData = new Dictionary<string, BuildingData>();
    }
  }
}
