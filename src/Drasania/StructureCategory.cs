namespace DrasaNia
{
    // The kinds of structure a player builds.
    public enum StructureCategory
    {
        SolarPanel,
        CryptoMiner,
        Vault,
        Warehouse,
        Armory,
        EMP,
        Other
    }
}
