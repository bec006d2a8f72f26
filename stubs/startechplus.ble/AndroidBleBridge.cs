// Stand-in for the native BLE plugin startechplus.ble (a device, not rebuilt): the Android bridge,
// the radio the app uses on a phone. Bluetooth is on unless the host turns it off (then start-up
// fails and a link drops); it scans, connects, bonds, writes, reads and
// subscribes to the simulated Blaster when the host has put one in reach. Callbacks come in a
// later frame on the main thread (Engine.Post); ids are full lower-case UUIDs, as Android gives.
using System;
using System.Linq;
using UnityEngine;

namespace startechplus.ble
{
    /// <summary>
    /// Every call is answered by the one simulated Blaster instead of a real Android radio, and any
    /// other peripheral id is treated as out of reach. Writes and reads go to Blaster's stored
    /// bytes, and notifications arrive only when the host calls Blaster.Notify. Each scan
    /// reschedules itself every frame and reports on every tenth frame until StopScanning raises
    /// the scan counter, which silences older scan loops. A connect's posted callbacks check
    /// Blaster.link, so once a link is dropped its pending callbacks stay silent.
    /// </summary>
    public class AndroidBleBridge : IBleBridge
    {
        static Action<string> radioState;
        static bool radioOn = true;
        Action<string, string> rssi;
        Action paired;
        Action unpaired;
        int scan;

        public BluetoothLeDevice Startup(bool asCentral, Action initialized, Action<string> error,
            Action<string> state, Action<string, string> rssi)
        {
            this.rssi = rssi;
            radioState = state;
            Engine.Post(() =>
            {
                state?.Invoke(radioOn ? "Powered On" : "Powered Off");
                if (radioOn)
                    initialized?.Invoke();
                else
                    error?.Invoke("Bluetooth is turned off");
            });
            return new BluetoothLeDevice();
        }

        /// <summary>The host's device input: the phone's Bluetooth is switched on or off (off drops the link).</summary>
        public static void SetRadio(bool on)
        {
            radioOn = on;
            if (!on)
                Blaster.Drop();
            Action<string> state = radioState;
            if (state != null)
                Engine.Post(() => state(on ? "Powered On" : "Powered Off"));
        }

        public void SubscribePairActions(Action paired, Action unpaired)
        {
            this.paired = paired;
            this.unpaired = unpaired;
        }

        /// <summary>Until StopScanning, the blaster's advertisement (name, then RSSI) every 10 frames.</summary>
        public void ScanForPeripheralsWithServiceUUIDs(string[] serviceUuids, Action<string, string> discovered)
        {
            int round = ++scan;
            int frame = 0;
            Action tick = null;
            tick = () =>
            {
                if (round != scan)
                    return;
                bool matches = serviceUuids == null || serviceUuids.Length == 0 || serviceUuids.Any(Blaster.HasService);
                if (frame++ % 10 == 0 && radioOn && Blaster.InReach && !Blaster.connected && matches)
                {
                    discovered(Blaster.PeripheralId, Blaster.Name);
                    rssi?.Invoke(Blaster.PeripheralId, Blaster.Rssi.ToString());
                }
                Engine.Post(tick);
            };
            Engine.Post(tick);
        }

        public void StopScanning()
        {
            scan++;
        }

        public void RetrieveListOfPeripheralsWithUUIDs(string[] peripheralIds, Action<string, string> retrieved)
        {
            if (peripheralIds == null || !peripheralIds.Any(IsBlaster))
                return;
            string id = Blaster.PeripheralId;
            string name = Blaster.Name;
            Engine.Post(() => retrieved(id, name));
        }

        /// <summary>Connected, then the services with their characteristics and done; out of reach, disconnected.</summary>
        public void ConnectToPeripheralWithIdentifier(string peripheralId,
            Action<string, string> connected,
            Action<string, string> discoveredService,
            Action<string> servicesDone,
            Action<string, string, string> discoveredCharacteristic,
            Action<string, string, string, string> discoveredDescriptor,
            Action<string, string> disconnected)
        {
            if (!IsBlaster(peripheralId))
            {
                Engine.Post(() => disconnected?.Invoke(peripheralId, null));
                return;
            }
            int link = ++Blaster.link;
            Blaster.onDisconnected = disconnected ?? delegate { };
            string id = Blaster.PeripheralId;
            Engine.Post(() =>
            {
                if (link != Blaster.link)
                    return;
                Blaster.connected = true;
                connected?.Invoke(id, Blaster.Name);
                Engine.Post(() =>
                {
                    if (link != Blaster.link)
                        return;
                    foreach (IGrouping<string, string[]> service in Blaster.Table.GroupBy(g => g[0]))
                    {
                        discoveredService?.Invoke(id, Blaster.Uuid(service.Key));
                        foreach (string[] c in service)
                            discoveredCharacteristic?.Invoke(id, Blaster.Uuid(c[0]), Blaster.Uuid(c[1]));
                    }
                    servicesDone?.Invoke(id);
                });
            });
        }

        public void DisconnectFromPeripheralWithIdentifier(string peripheralId)
        {
            if (IsBlaster(peripheralId))
                Blaster.Drop(true);
        }

        public void PairToDevice(string peripheralId)
        {
            if (!IsBlaster(peripheralId) || Blaster.Bonded)
                return;
            Blaster.Bonded = true;
            Action done = paired;
            Engine.Post(() => done?.Invoke());
        }

        public void UnpairDevice(string peripheralId)
        {
            if (!Blaster.Bonded || !string.Equals(peripheralId, Blaster.PeripheralId, StringComparison.OrdinalIgnoreCase))
                return;
            Blaster.Bonded = false;
            Action done = unpaired;
            Engine.Post(() => done?.Invoke());
        }

        public void WriteCharacteristicWithIdentifiers(string peripheralId, string service, string characteristic,
            byte[] data, int length, bool withResponse, Action<string, string, string> written)
        {
            string[] c = Target(peripheralId, service, characteristic, "write");
            if (c == null)
                return;
            byte[] bytes = new byte[Math.Min(length, data.Length)];
            Array.Copy(data, bytes, bytes.Length);
            Blaster.Write(c, bytes);
            string id = Blaster.PeripheralId;
            Engine.Post(() => written?.Invoke(id, Blaster.Uuid(c[0]), Blaster.Uuid(c[1])));
        }

        public void ReadCharacteristicWithIdentifiers(string peripheralId, string service, string characteristic,
            Action<string, string, string, byte[]> read)
        {
            string[] c = Target(peripheralId, service, characteristic, "read");
            if (c == null)
                return;
            byte[] bytes = Blaster.Read(c);
            string id = Blaster.PeripheralId;
            Engine.Post(() => read?.Invoke(id, Blaster.Uuid(c[0]), Blaster.Uuid(c[1]), bytes));
        }

        public void SubscribeToCharacteristicWithIdentifiers(string peripheralId, string service, string characteristic,
            Action<string, string, string> subscribed, Action<string, string, string, byte[]> notified,
            bool isNotification)
        {
            string[] c = Target(peripheralId, service, characteristic, "subscribe");
            if (c == null || notified == null)
                return;
            Blaster.subscribed[c[1]] = notified;
            string id = Blaster.PeripheralId;
            Engine.Post(() => subscribed?.Invoke(id, Blaster.Uuid(c[0]), Blaster.Uuid(c[1])));
        }

        static bool IsBlaster(string peripheralId)
        {
            return radioOn && Blaster.InReach && string.Equals(peripheralId, Blaster.PeripheralId, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The characteristic of a connected blaster, or null (logged) as a failed GATT call.</summary>
        static string[] Target(string peripheralId, string service, string characteristic, string what)
        {
            string[] c = Blaster.Find(characteristic);
            if (!IsBlaster(peripheralId) || !Blaster.connected)
                Debug.LogWarning("BLE " + what + " " + characteristic + ": " + peripheralId + " is not connected");
            else if (c == null || !string.Equals(service, Blaster.Uuid(c[0]), StringComparison.OrdinalIgnoreCase))
                Debug.LogWarning("BLE " + what + ": no characteristic " + characteristic + " in service " + service);
            else
                return c;
            return null;
        }
    }
}
