/*
 * Shows a QR code for selling the device. AskQRCode reads sellQrcode/<user>/qrcode and draws it at
 * once if present; otherwise it writes an "ask" request and listens for a qrcode child to be
 * added. Once a code is drawn, the page also listens for child removal, and removal of qrcode
 * disconnects the device and returns to the main menu. OnDisable detaches both listeners and
 * restores the waiting state.
 */
using Firebase.Auth;
using Firebase.Database;
using UnityEngine;
using UnityEngine.UI;
using ZXing;
using ZXing.QrCode;

public class UISellQRCodePage : UIVXPage
{

    public Image frameQRSprite;
    private Sprite sellQRCodeSprite;
    public Sprite blackSprite;
    /// <summary>
    /// Set when a QR code is drawn and reset on disable.
    /// </summary>
    private bool isTextureReady = false;

    public GameObject waitCircle;

    int textureWidth = 256;
    int textureHeight = 256;


    /// <summary>
    /// Gets the root Database object for the current user
    /// </summary>
    public DatabaseReference RootDatabase { get; private set; }

    // Use this for initialization
    protected override void OnEnable()
    {
        base.OnEnable();
        // Set on enable, before AskQRCode, the listeners or OnDisable use it.
        RootDatabase = DataConnection.DbRoot;
    }

    void OnDisable()
    {
        // Detaching here stops database callbacks from reaching a disabled page; removing a
        // handler that was never added has no effect.
        RootDatabase.Child("sellQrcode").Child(Auth.Instance.UserId).ChildAdded -= readQRCallBack;
        RootDatabase.Child("sellQrcode").Child(Auth.Instance.UserId).ChildRemoved -= returnToMainMenu;
        waitCircle.SetActive(true);
        isTextureReady = false;
        frameQRSprite.sprite = blackSprite;
    }

    public void AskQRCode()
    {
        // Anonymous users get no QR code and nothing is requested.
        if (Auth.Instance.IsAnonymous)
            return;

        if (Auth.Instance.IsLogged)
        {

            string user = Auth.Instance.UserId;
            DataConnection.Instance.ReadValueAs<string>(new string[]
                {
                        Utilities.GetPath (DataConnection.DbRoot), "sellQrcode", user, "qrcode"
                }, (success, qrcode) =>
                {
                    Debug.Log(qrcode);
                    if (success && !string.IsNullOrEmpty(qrcode))
                    {
                        readQR(qrcode);
                    }
                    else
                    {
                        // With no code yet, writes the string "qrcode" to sellQrcode/<user>/ask as
                        // a request, and starts listening for the reply only after that write
                        // succeeds.
                        DataConnection.Instance.SetValue<string>("qrcode", new string[]
                        {
                            Utilities.GetPath (DataConnection.DbRoot), "sellQrcode", user, "ask"
                        }, result =>
                        {
                            if (result)
                            {
                                CheckQRResponse();
                            }
                        });
                    }
                });
        }
    }


    void CheckQRResponse()
    {
        Debug.Log("checkSellResponse");
        string user = Auth.Instance.UserId;
        // The handler fires for every child added under the user's node, and readQRCallBack acts
        // only on the qrcode key.
        RootDatabase.Child("sellQrcode").Child(user).ChildAdded += new System.EventHandler<ChildChangedEventArgs>(readQRCallBack);
    }


    void readQRCallBack(object sender, ChildChangedEventArgs args)
    {
        // Any other key, such as ask, is ignored.
        if (args.Snapshot.Key.ToString() == "qrcode")
        {
            readQR(args.Snapshot.Value.ToString());
        }
    }

    void readQR(string code)
    {
        Debug.Log("Sell create " + code);
        // The texture is 256 by 256 from the size fields, and the sprite covers all of it with a
        // centred pivot.
        sellQRCodeSprite = Sprite.Create(generateQR(code, textureWidth, textureHeight), new Rect(0.0f, 0.0f, textureWidth, textureHeight), new Vector2(0.5f, 0.5f));
        isTextureReady = true;
        waitCircle.SetActive(false);
        frameQRSprite.sprite = sellQRCodeSprite;
        // Removal is watched only after a code is shown, so deleting the code ends the sale flow.
        RootDatabase.Child("sellQrcode").Child(Auth.Instance.UserId).ChildRemoved += new System.EventHandler<ChildChangedEventArgs>(returnToMainMenu);
    }

    void returnToMainMenu(object sender, ChildChangedEventArgs args)
    {
        Debug.Log("sell return " + args.Snapshot.Key);
        if (args.Snapshot.Key == "qrcode")
        {
            // The handler detaches itself before acting, so one removal triggers the exit only
            // once.
            RootDatabase.Child("sellQrcode").Child(Auth.Instance.UserId).ChildRemoved -= returnToMainMenu;
            InceptorManagerv2.Instance.Disconnect();
            ShowPage("MainMenu");
        }
    }

    /// <summary>
    /// Encodes text as a QR code with ZXing's BarcodeWriter and returns width by height pixels.
    /// </summary>
    private static Color32[] Encode(string textForEncoding, int width, int height)
    {
        var writer = new BarcodeWriter
        {
            Format = BarcodeFormat.QR_CODE,
            Options = new QrCodeEncodingOptions
            {
                Height = height,
                Width = width
            }
        };
        return writer.Write(textForEncoding);
    }

    public Texture2D generateQR(string text, int width, int height)
    {
        // SetPixels32 needs exactly width times height pixels, so the same sizes go to both the
        // texture and the encoder; Apply then uploads the pixels.
        var encoded = new Texture2D(width, height);
        var color32 = Encode(text, width, height);
        encoded.SetPixels32(color32);
        encoded.Apply();
        return encoded;
    }

    public void OnBackButtonPressed()
    {
        ShowPage("InceptorSettingsPage");
    }
}
