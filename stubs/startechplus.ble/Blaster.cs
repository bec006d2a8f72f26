// Stand-in for the native BLE plugin startechplus.ble (a device, not rebuilt): the simulated
// blaster ("inceptor") the host puts in reach. It has an id, an RSSI, the inceptor's GATT table,
// a battery level, a serial number and a bond; it keeps what is written to it and sends the
// notifications the host gives to the app that subscribed.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace startechplus.ble
{
    public static class Blaster
    {
        const string Base = "-0000-1000-8000-00805f9b34fb";

        /// <summary>Service, characteristic, name: the table BleCharacteristics lists.</summary>
        static readonly string[][] Gatt =
        {
            new[] { "cbc0", "cbc1", "SHOOT" }, new[] { "cbc0", "cbc2", "HIT" },
            new[] { "cbc0", "cbc3", "LED" }, new[] { "cbc0", "cbc4", "CONFIG" },
            new[] { "cbc0", "cbc5", "DEVICENAME" }, new[] { "cbc0", "cbc6", "RESET" },
            new[] { "cbc0", "cbc7", "UPTIME" }, new[] { "cbc0", "cbc8", "USERID" },
            new[] { "cbc0", "cbc9", "PLAY" }, new[] { "cbc0", "cbca", "FRIENDFIRE" },
            new[] { "cbc0", "cbcb", "ADVERTISING" },
            new[] { "ac10", "ac11", "PAIR" }, new[] { "ac10", "ac12", "AUTHENTICATION" },
            new[] { "180f", "2a19", "BATTERY_LEVEL" },
            new[] { "180a", "2a25", "SERIAL_NUMBER" }
        };

        static readonly Dictionary<string, byte[]> values = new Dictionary<string, byte[]>();

        /// <summary>The blaster's advertised name; null when none is in reach.</summary>
        public static string Name { get; private set; }
        /// <summary>A MAC-like id made from the name, e.g. 00:A0:50:38:5C:1E.</summary>
        public static string PeripheralId { get; private set; }
        public static int Rssi = -60;
        /// <summary>Percent; a battery read answers it as one byte.</summary>
        public static int BatteryLevel = 87;
        public static string SerialNumber;
        public static bool Bonded { get; internal set; }
        /// <summary>Every write, in order: characteristic name and bytes.</summary>
        public static readonly List<KeyValuePair<string, byte[]>> Writes = new List<KeyValuePair<string, byte[]>>();

        // The link to the app (the central), set by AndroidBleBridge: onDisconnected while one is
        // made or being made, link counts links so a dropped one's pending callbacks stay silent.
        internal static bool connected;
        internal static int link;
        internal static Action<string, string> onDisconnected;
        internal static readonly Dictionary<string, Action<string, string, string, byte[]>> subscribed =
            new Dictionary<string, Action<string, string, string, byte[]>>();

        public static bool InReach
        {
            get { return Name != null; }
        }

        /// <summary>
        /// The host's --blaster: the blaster named is in reach (null: none). Going out of reach
        /// drops a connection; a blaster of another name is a new device, not bonded, at 87%.
        /// </summary>
        public static void BlasterInReach(string name)
        {
            if (name == Name)
                return;
            Drop();
            if (name == null)
            {
                Name = null;
                return;
            }
            Name = name;
            uint h = 2166136261;
            foreach (char c in name)
                h = (h ^ c) * 16777619;
            PeripheralId = string.Format("00:A0:50:38:{0:X2}:{1:X2}", (h >> 8) & 0xFF, h & 0xFF);
            SerialNumber = "INC" + (h % 1000000).ToString("D6");
            Bonded = false;
            BatteryLevel = 87;
            values.Clear();
            Writes.Clear();
        }

        /// <summary>
        /// The host's "blaster hit BYTES": sends bytes on a characteristic ("hit", a name, a short
        /// or full UUID) to the app if it subscribed to it.
        /// </summary>
        public static void Notify(string characteristicUuidOrName, byte[] bytes)
        {
            string[] c = Find(characteristicUuidOrName);
            Action<string, string, string, byte[]> notified;
            if (c == null || !connected || !subscribed.TryGetValue(c[1], out notified))
            {
                Debug.Log("BLE notify " + characteristicUuidOrName + ": no app subscribed");
                return;
            }
            byte[] data = bytes == null ? new byte[0] : (byte[])bytes.Clone();
            string id = PeripheralId;
            Engine.Post(() => notified(id, Uuid(c[0]), Uuid(c[1]), data));
        }

        internal static IEnumerable<string[]> Table
        {
            get { return Gatt; }
        }

        internal static string Uuid(string shortId)
        {
            return "0000" + shortId + Base;
        }

        /// <summary>A characteristic by name or UUID (any case, short or full): service, characteristic, name.</summary>
        internal static string[] Find(string nameOrUuid)
        {
            if (nameOrUuid == null)
                return null;
            string s = nameOrUuid.ToLowerInvariant();
            if (s.Length == 36 && s.StartsWith("0000") && s.EndsWith(Base))
                s = s.Substring(4, 4);
            return Array.Find(Gatt, g => g[1] == s || g[2].ToLowerInvariant() == s);
        }

        internal static bool HasService(string uuid)
        {
            string s = (uuid ?? "").ToLowerInvariant();
            return Array.Exists(Gatt, g => g[0] == s || Uuid(g[0]) == s);
        }

        internal static void Write(string[] c, byte[] data)
        {
            Writes.Add(new KeyValuePair<string, byte[]>(c[2], data));
            values[c[1]] = data;
            Debug.Log("BLE write " + c[2] + " " + BitConverter.ToString(data).Replace("-", ""));
        }

        /// <summary>Battery, serial and name from the blaster's state; others the last bytes written.</summary>
        internal static byte[] Read(string[] c)
        {
            byte[] data;
            if (c[2] == "BATTERY_LEVEL")
                return new[] { (byte)Math.Max(0, Math.Min(100, BatteryLevel)) };
            if (c[2] == "SERIAL_NUMBER")
                return Encoding.UTF8.GetBytes(SerialNumber ?? "");
            if (c[2] == "DEVICENAME" && !values.ContainsKey(c[1]))
                return Encoding.UTF8.GetBytes(Name);
            return values.TryGetValue(c[1], out data) ? (byte[])data.Clone() : new byte[0];
        }

        /// <summary>Ends the link (made or being made), telling the app in the next frame.</summary>
        /// <summary>Ends the link; the app hears of it only when it did not ask for it.</summary>
        internal static void Drop(bool asked = false)
        {
            link++;
            connected = false;
            subscribed.Clear();
            Action<string, string> disconnected = onDisconnected;
            onDisconnected = null;
            if (disconnected == null || asked)
                return;
            string id = PeripheralId;
            string name = Name;
            Engine.Post(() => disconnected(id, name));
        }
    }
}
