using UnityEngine;

public class UIScanQRCodePage : UIVXPage
{
    public FIOQRDecodeTest decoder;
    public RectTransform qRPlane;
    private bool showHandlerAdded;
    protected override void OnEnable()
    {
        // Runs on every show; the decoder is reset once the page is visible. The handler is
        // added only once.
        if (showHandlerAdded)
            return;
        showHandlerAdded = true;
        pageTweener.OnShow += (_) =>
        {
            decoder.Reset();
            base.OnEnable();
        };
    }
    public void OnScanSuccess()
    {

        // Stores the flag that a blaster may be used before pairing starts.
        PlayerPrefs.SetInt("CanUseInceptor",1);
        ShowPage("PairingInProgressPage");
    }

    public void OnScanFailure()
    {
        ShowPage("ScanQRCodeFailurePage");
    }

    public void OnBackButtonPressed()
    {
        ShowPage("AddInceptorPage");
    }

    public void OnSkipButtonPressed()
    {
        ShowPage("MainMenu");
    }

   // Use this for initialization
    public void Start ()
    {
	}
}
