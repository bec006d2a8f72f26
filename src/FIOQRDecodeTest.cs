using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The pairing flow's QR scanner: Reset starts the decoder on the camera; a code found tells
/// onScanSuccess, none within scanTime seconds tells onScanFailure.
/// </summary>
public class FIOQRDecodeTest : MonoBehaviour
{
    public QRCodeDecodeController e_qrController;
    public float scanTime = 10f;
    public UnityEvent onScanSuccess = new UnityEvent();
    public UnityEvent onScanFailure = new UnityEvent();

    private int scan;
    private bool found;

    private void Start()
    {
        e_qrController.onQRScanFinished += OnQrScanFinished;
    }

    public void Reset()
    {
        scan++;
        found = false;
        e_qrController.Reset();
        StartCoroutine(FailAfterScanTime(scan));
    }

    private void OnQrScanFinished(string dataText)
    {
        found = true;
        Debug.Log("[FIOQRDecodeTest] code read: " + dataText);
        onScanSuccess.Invoke();
    }

    private IEnumerator FailAfterScanTime(int thisScan)
    {
        yield return new WaitForSeconds(scanTime);
        if (thisScan == scan && !found)
        {
            e_qrController.StopWork();
            onScanFailure.Invoke();
        }
    }
}
