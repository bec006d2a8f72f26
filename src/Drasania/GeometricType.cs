namespace DrasaNia
{
    // The geometry of a map feature.
    public enum GeometricType
    {
        None,
        Polygon,
        Line
    }
}
