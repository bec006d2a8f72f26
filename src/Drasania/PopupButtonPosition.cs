namespace DrasaNia
{
    // The corners of the popup menu a button sits in.
    public enum PopupButtonPosition
    {
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }
}
