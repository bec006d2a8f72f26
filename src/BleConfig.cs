/// <summary>
/// Settings of the blaster's Bluetooth connection.
/// </summary>
public static class BleConfig
{
    /// <summary>
    /// How many more times a failed connection is tried again.
    /// </summary>
    public static int connectionAttempts;
}
