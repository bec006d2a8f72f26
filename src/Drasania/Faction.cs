namespace DrasaNia
{
    // The two sides a player can join; Rogue is the side PubnubManager gives any other name. Order: the grid's UV rows.
    public enum Faction
    {
        Human,
        Evolved,
        Rogue
    }
}
