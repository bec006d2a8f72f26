public enum Team
{
    EVOLVED
}
