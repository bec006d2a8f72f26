namespace DrasaNia
{
    // The game kinds of a point of interest.
    public enum PointOfInterestCategory
    {
        Bank,
        Coins,
        Energy,
        Research,
        LifeRegeneration,
        Communication,
        Transport,
        Other
    }
}
