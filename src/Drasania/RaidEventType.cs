namespace DrasaNia
{
    // A raid's events; the lower-case name is the wire value.
    public enum RaidEventType
    {
        Start,
        End,
        Block
    }
}
