// Stand-in for the native BLE plugin startechplus.ble (a device, not rebuilt): the bridge the app
// talks to. Every callback reaches the app on the main thread in a later frame (Engine.Post), as
// the native plugin's messages do.
using System;

namespace startechplus.ble
{
    public interface IBleBridge
    {
        /// <summary>Starts the radio: state(s) gives "Powered On"/"Powered Off", rssi(id, dBm) the scan samples.</summary>
        BluetoothLeDevice Startup(bool asCentral, Action initialized, Action<string> error,
            Action<string> state, Action<string, string> rssi);

        void SubscribePairActions(Action paired, Action unpaired);

        /// <summary>serviceUuids null scans for every device; discovered(id, name).</summary>
        void ScanForPeripheralsWithServiceUUIDs(string[] serviceUuids, Action<string, string> discovered);

        void StopScanning();

        void RetrieveListOfPeripheralsWithUUIDs(string[] peripheralIds, Action<string, string> retrieved);

        void ConnectToPeripheralWithIdentifier(string peripheralId,
            Action<string, string> connected,
            Action<string, string> discoveredService,
            Action<string> servicesDone,
            Action<string, string, string> discoveredCharacteristic,
            Action<string, string, string, string> discoveredDescriptor,
            Action<string, string> disconnected);

        void DisconnectFromPeripheralWithIdentifier(string peripheralId);

        void PairToDevice(string peripheralId);

        void UnpairDevice(string peripheralId);

        void WriteCharacteristicWithIdentifiers(string peripheralId, string service, string characteristic,
            byte[] data, int length, bool withResponse, Action<string, string, string> written);

        void ReadCharacteristicWithIdentifiers(string peripheralId, string service, string characteristic,
            Action<string, string, string, byte[]> read);

        void SubscribeToCharacteristicWithIdentifiers(string peripheralId, string service, string characteristic,
            Action<string, string, string> subscribed, Action<string, string, string, byte[]> notified,
            bool isNotification);
    }

    /// <summary>The local adapter Startup hands back; the app only keeps it.</summary>
    public class BluetoothLeDevice
    {
    }
}
