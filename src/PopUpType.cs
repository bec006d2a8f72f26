/// <summary>
/// How many buttons a popupBehaviour popup shows.
/// </summary>
public enum PopUpType
{
    OneButton,
    TwoButtons
}
