/*
 * A shared fixed array of four feature category names.
 */
namespace DrasaNia
{
    public static class FeatureNames
    {
        public static readonly string[] Names = { "Building", "Landuse", "Water", "Road" };
    }
}
