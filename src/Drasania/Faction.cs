namespace DrasaNia
{
    // The two sides a player can join. Order: the grid's UV rows.
    public enum Faction
    {
        Human,
        Evolved
    }
}
