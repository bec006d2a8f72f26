/// <summary>
/// The icon a UIVXNotificationHandler notification shows.
/// </summary>
public enum IconNotification
{
    None
}
