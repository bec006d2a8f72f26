public enum PlayerClassType
{
    ENGINEER
}
