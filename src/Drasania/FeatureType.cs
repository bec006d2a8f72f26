namespace DrasaNia
{
    // The layers of the vector map tiles.
    public enum FeatureType
    {
        Building,
        Road,
        Landuse,
        Water
    }
}
