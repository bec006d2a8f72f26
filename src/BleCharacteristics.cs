/*
 * Central table of Bluetooth LE identifiers and tuning values. Short 16-bit codes are wrapped in a
 * fixed prefix and the standard Bluetooth base UUID suffix to form full UUID strings, and a few
 * UUIDs are written out in full. It also builds a name-to-bytes LED color table through ScaleByte,
 * and holds scan and cheat-check timings. All of it is static and set during type initialization,
 * in source order.
 */
using System.Collections.Generic;

public static class BleCharacteristics
{
    /// <summary>
    /// Maps 0..255 onto 0..127 with truncating integer math: 0xC8 (200) gives 25400 / 255 = 99,
    /// 0x09 gives 1143 / 255 = 4, and 0xFF gives 127. The product is computed as int, so it does
    /// not overflow a byte.
    /// </summary>
    public static byte ScaleByte(byte b)
    {
        return (byte)((127 * b) / 255);
    }

    //Declare board order
    //NULL, SHOOT, HIT, LED, CONFIG, DEVICENAME, RESET, UPTIME, USERID
    private static string BasePrefix = "0000";
    private static string BaseSuffix = "-0000-1000-8000-00805F9B34FB";

    #region CypressConfig
    public static string CypressBaseMacAddress = "00:A0:50:38";
    public static string ServiceUUID = "0000cbc0-0000-1000-8000-00805f9b34fb";
    public static string PairingServiceUUID = "0000ac10-0000-1000-8000-00805f9b34fb";

    /// <summary>
    /// Static initializers run in source order, so BasePrefix and BaseSuffix must stay declared
    /// above these. Declared below, they would still be null here and concatenate as empty. As
    /// written, CBC1 yields 0000CBC1-0000-1000-8000-00805F9B34FB.
    /// </summary>
    public static string SHOOT = BasePrefix + "CBC1" + BaseSuffix;
    public static string HIT = BasePrefix + "CBC2" + BaseSuffix;
    public static string LED = BasePrefix + "CBC3" + BaseSuffix;

    public static string CONFIG = BasePrefix + "CBC4" + BaseSuffix;
    public static string DEVICENAME = BasePrefix + "CBC5" + BaseSuffix;
    public static string RESET = BasePrefix + "CBC6" + BaseSuffix;
    public static string UPTIME = BasePrefix + "CBC7" + BaseSuffix;
    public static string USERID = BasePrefix + "CBC8" + BaseSuffix;

    public static string PLAY = BasePrefix + "CBC9" + BaseSuffix;
    public static string FRIENDFIRE = BasePrefix + "CBCA" + BaseSuffix;
    public static string ADVERTISING = BasePrefix + "CBCB" + BaseSuffix;

    public static string PAIR = BasePrefix + "AC11" + BaseSuffix;
    public static string AUTHENTICATION = BasePrefix + "AC12" + BaseSuffix;

    public static string BatteryService = BasePrefix + "180F" + BaseSuffix;
    public static string DeviceInformation = "0000180A-0000-1000-8000-00805f9b34fb";
    public static string BATTERY_LEVEL = BasePrefix + "2A19" + BaseSuffix;
    public static string SERIAL_NUMBER = "00002A25-0000-1000-8000-00805f9b34fb";

    #endregion

    /// <summary>
    /// Every entry is eight scaled bytes. Byte 0 is 99 for every color except OFF, the odd
    /// positions stay 0, and bytes 2, 4 and 6 are each 4 or 0. They combine as the keys suggest:
    /// RED sets byte 2, GREEN byte 4, BLUE byte 6, and WHITE all three.
    /// </summary>
    public static Dictionary<string, byte[]> ColorList = new Dictionary<string, byte[]>() {
        { "OFF", new byte[] {ScaleByte(0x00),ScaleByte(0x00),ScaleByte(0x00),ScaleByte(0x00),ScaleByte(0x00), ScaleByte(0x00), ScaleByte(0x00), ScaleByte(0x00) }},
        { "GREEN", new byte[] {ScaleByte(0xC8),ScaleByte(0x00),ScaleByte(0x00),ScaleByte(0x00),ScaleByte(0x09), ScaleByte(0x00), ScaleByte(0x00), ScaleByte(0x00) }},
        { "RED", new byte[] {ScaleByte(0xC8),ScaleByte(0x00),ScaleByte(0x09),ScaleByte(0x00),ScaleByte(0x00), ScaleByte(0x00), ScaleByte(0x00), ScaleByte(0x00) }},
        { "BLUE", new byte[] {ScaleByte(0xC8),ScaleByte(0x00),ScaleByte(0x00),ScaleByte(0x00),ScaleByte(0x00), ScaleByte(0x00), ScaleByte(0x09), ScaleByte(0x00) }},
        { "YELLOW", new byte[] {ScaleByte(0xC8),ScaleByte(0x00),ScaleByte(0x09),ScaleByte(0x00),ScaleByte(0x09), ScaleByte(0x00), ScaleByte(0x00), ScaleByte(0x00) }},
        { "WHITE", new byte[] {ScaleByte(0xC8),ScaleByte(0x00),ScaleByte(0x09),ScaleByte(0x00),ScaleByte(0x09), ScaleByte(0x00), ScaleByte(0x09), ScaleByte(0x00) }},
        { "MAGENTA", new byte[] {ScaleByte(0xC8),ScaleByte(0x00),ScaleByte(0x09),ScaleByte(0x00),ScaleByte(0x00), ScaleByte(0x00), ScaleByte(0x09), ScaleByte(0x00) }},
        { "CYAN", new byte[] {ScaleByte(0xC8),ScaleByte(0x00),ScaleByte(0x00),ScaleByte(0x00),ScaleByte(0x09), ScaleByte(0x00), ScaleByte(0x09), ScaleByte(0x00) }}

    };


    //Scan time in seconds
    public static float ScanTime = 3;

    public static float CheatingTime = 5;
    public static int CheatingChecks = 5;
    /// <summary>
    /// Computed once at type initialization as float division, 5 / 5 = 1. Later assignments to
    /// either field above do not update it.
    /// </summary>
    public static float CheatingInterval = CheatingTime / CheatingChecks;

    public static string DeviceScanName = "inceptor";
}
