/*
 * Tracks one scanned peripheral: its id and name, the latest signal reading and when it was seen,
 * and an optional list of readings that GetRssiValue averages.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BleDevice
{
    private string PeripheralId;
    private string Name;
    private int Rssi = -200;
    private List<int> rssiHistory;

    /// <summary>
    /// Stays at default(DateTime), the minimum value, until UpdateRssi or UpdateLastSeen runs, so a
    /// freshly built device already counts as expired.
    /// </summary>
    private DateTime LastSeen;

    public BleDevice(string peripheralId, string name)
    {
        PeripheralId = peripheralId;
        Name = name;
    }


    public void UpdateRssi(int rssi)
    {
        Rssi = rssi;
        UpdateLastSeen();
    }

    public void UpdateLastSeen()
    {
        LastSeen = System.DateTime.Now;
    }

    public bool IsExpired(int time = 15)
    {
        return (System.DateTime.Now - LastSeen).TotalSeconds > time;
    }

    public string GetPeripheralId()
    {
        return PeripheralId;
    }

    public int GetRssi()
    {
        return Rssi;
    }
    public void AddToRssiHistory(int i)
    {
        if (i > 0)
        {
            return;
        }
        if (rssiHistory == null)
        {
            rssiHistory = new List<int>();
        }
        rssiHistory.Add(i);
    }
    /// <summary>
    /// Returns -100 with no history, the only reading when there is one, and otherwise the mean:
    /// -60 and -70 give -65. The Rssi field is not part of this.
    /// </summary>
    public float GetRssiValue()
    {
        if (rssiHistory == null || rssiHistory.Count == 0)
        {
            return -100;
        }
        if (rssiHistory.Count == 1)
        {
            return rssiHistory[0];
        }
        float avg = 0;
        float temp = 0;
        foreach (int i in rssiHistory)
        {
            temp += i;
        }
        avg = temp / rssiHistory.Count;

        return avg;
    }

    public string GetName()
    {
        return Name;
    }
}
