/*
 * Starts device pairing each time the page finishes showing. A first attempt runs through the
 * config manager; once Bluetooth is ready, it connects to the nearest device and then opens the
 * success or failure page.
 */
using UnityEngine;

public class UIPairingInProgressPage : UIVXPage
{
    bool isFirst = true;
    protected override void OnEnable()
    {
        // The show handler is added only on the first enable; base.OnEnable runs inside that
        // handler after the attempt begins, not directly here.
        if (isFirst)
        {
            pageTweener.OnShow += (_) =>
            {
                IZSingleton<InceptorConfigManager>.Instance.FirstAttemptInceptor(OnBleReady,
                    (s) =>
                  {
                      OnFailure();
                  });
                base.OnEnable();
            };
            isFirst = false;
        }
    }

    private void OnFailure()
    {
        Debug.Log("OnFailure");
        ShowPage("PairingFailurePage");
    }

    private void OnBleReady()
    {
        Debug.Log("OnBleReady()");
        IZSingleton<InceptorManagerv2>.Instance.ConnectToNearest(
            () =>
        {
            Debug.Log("calling PairingSuccessPage");
            ShowPage("PairingSuccessPage");
        }, (s) =>
        {
            Debug.Log("BLE OnFailure");
            if (gameObject.activeSelf)
            {
                ShowPage("PairingFailurePage");
            }
        });
    }

}
