// Stand-in for the native BLE plugin startechplus.ble (a device, not rebuilt): the editor's bridge.
// It has no radio: Startup reports Bluetooth off, a scan finds nothing and a connect fails.
using System;
using UnityEngine;

namespace startechplus.ble
{
    /// <summary>
    /// Reports the radio as powered off but still calls initialized, fails each connect with a
    /// disconnected callback in a later frame, and ignores every other call.
    /// </summary>
    public class DummyBleBridge : IBleBridge
    {
        public BluetoothLeDevice Startup(bool asCentral, Action initialized, Action<string> error,
            Action<string> state, Action<string, string> rssi)
        {
            Engine.Post(() =>
            {
                state?.Invoke("Powered Off");
                initialized?.Invoke();
            });
            return new BluetoothLeDevice();
        }

        public void SubscribePairActions(Action paired, Action unpaired)
        {
        }

        public void ScanForPeripheralsWithServiceUUIDs(string[] serviceUuids, Action<string, string> discovered)
        {
        }

        public void StopScanning()
        {
        }

        public void RetrieveListOfPeripheralsWithUUIDs(string[] peripheralIds, Action<string, string> retrieved)
        {
        }

        public void ConnectToPeripheralWithIdentifier(string peripheralId,
            Action<string, string> connected,
            Action<string, string> discoveredService,
            Action<string> servicesDone,
            Action<string, string, string> discoveredCharacteristic,
            Action<string, string, string, string> discoveredDescriptor,
            Action<string, string> disconnected)
        {
            Engine.Post(() => disconnected?.Invoke(peripheralId, null));
        }

        public void DisconnectFromPeripheralWithIdentifier(string peripheralId)
        {
        }

        public void PairToDevice(string peripheralId)
        {
        }

        public void UnpairDevice(string peripheralId)
        {
        }

        public void WriteCharacteristicWithIdentifiers(string peripheralId, string service, string characteristic,
            byte[] data, int length, bool withResponse, Action<string, string, string> written)
        {
        }

        public void ReadCharacteristicWithIdentifiers(string peripheralId, string service, string characteristic,
            Action<string, string, string, byte[]> read)
        {
        }

        public void SubscribeToCharacteristicWithIdentifiers(string peripheralId, string service, string characteristic,
            Action<string, string, string> subscribed, Action<string, string, string, byte[]> notified,
            bool isNotification)
        {
        }
    }
}
