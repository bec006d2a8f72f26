/*
 * Requests three share QR codes (day, week, month) and shows the one chosen with the toggles.
 * AskQRCode writes a request under shareQrcode/<userId>/ask; once that write succeeds,
 * CheckQRResponse listens for children added under the matching response node. Each child named
 * qrCodeDay, qrCodeWeek or qrCodeMonth is rendered by ZXing into a 256×256 texture, stored as a
 * sprite and flagged ready. changeFrameQRSprite then shows the selected sprite, or blackSprite if
 * that code has not arrived. OnDisable drops the listener and resets the sprites, the flags and
 * the toggles to day.
 */
using UnityEngine.UI;
using Firebase.Database;
using UnityEngine;
using ZXing;
using ZXing.QrCode;

public class ShareQRCodes
{
    public string qrCodeDay;
    public string qrCodeWeek;
    public string qrCodeMonth;
}

public class UIShareQRCodePage : UIVXPage {
    public Image frameQRSprite;
    public Toggle dayToggle;
    public Toggle weekToggle;
    public Toggle monthToggle;

    private Sprite qrCodeDaySprite;
    private Sprite qrCodeWeekSprite;
    private Sprite qrCodeMonthSprite;

    public Sprite blackSprite;
    public GameObject waitCircle;

    private bool areTexturesReady;

    private bool isDayTextureReady = false;
    private bool isWeekTextureReady = false;
    private bool isMonthTextureReady = false;

    /// <summary>
    /// Used for both the encoder output and the sprite rectangle; SetPixels32 needs the Color32
    /// array from Encode to hold width × height entries, which is 65,536 at 256.
    /// </summary>
    private int textureWidth = 256;
    private int textureHeight = 256;
    /// <summary>
    /// Must be "day", "week" or "month"; any other string matches no case in changeFrameQRSprite
    /// and leaves the frame unchanged.
    /// </summary>
    private string selectedDuration = "day";

    public DatabaseReference RootDatabase { get;  private set;}

    protected override void OnEnable()
    {
        base.OnEnable();
        // Stored here for CheckQRResponse and OnDisable, which both build the response path from
        // it.
        RootDatabase = DataConnection.DbRoot;

        // Only the toggle that turns on acts; the off events from the other toggles are ignored.
        dayToggle.onValueChanged.AddListener((bool value) =>
        {
            if (value)
            {
                selectDuration("day");
                changeFrameQRSprite();
            }
        });
        weekToggle.onValueChanged.AddListener((bool value) =>
        {
            if (value)
            {
                selectDuration("week");
                changeFrameQRSprite();
            }
        });
        monthToggle.onValueChanged.AddListener((bool value) =>
        {
            if (value)
            {
                selectDuration("month");
                changeFrameQRSprite();
            }
        });
    }

    void OnDisable()
    {
        // Removal works because delegates made from the same method on the same instance compare
        // equal; the path uses the current user id, so it must match the one used when
        // subscribing.
        RootDatabase.Child("shareQrcode").Child(IZSingleton<Auth>.Instance.UserId).Child("response").ChildAdded -= readQRCallBack;
        // The spinner and the black placeholders are restored so the next visit starts waiting
        // again, with day selected.
        waitCircle.SetActive(true);
        isDayTextureReady = false;
        isWeekTextureReady = false;
        isMonthTextureReady = false;
        frameQRSprite.sprite = blackSprite;
        qrCodeDaySprite = blackSprite;
        qrCodeWeekSprite = blackSprite;
        qrCodeMonthSprite = blackSprite;
        selectedDuration = "day";
        dayToggle.isOn = true;
        weekToggle.isOn = false;
        monthToggle.isOn = false;
    }

    public void AskQRCode()
    {
        // Anonymous users send no request, and neither does a user who is not logged in.
        if (IZSingleton<Auth>.Instance.IsAnonymous)
            return;

        if (IZSingleton<Auth>.Instance.IsLogged)
        {
            var userId = IZSingleton<Auth>.Instance.UserId;
            // The path starts with the database root's path string, followed by shareQrcode, the
            // user id and ask.
            IZSingleton<DataConnection>.Instance.SetValue("qrcode", new string[] { Utilities.GetPath(DataConnection.DbRoot), "shareQrcode", userId, "ask" },
                (result) =>
                {
                    Debug.Log("resultQR " + result);
                    Debug.Log("QRbasepath " + Utilities.GetPath(DataConnection.DbRoot));
                    // The listener is attached only after the request write succeeds; a failed
                    // write leaves the page waiting.
                    if (result)
                    {
                        CheckQRResponse();
                    }
                });
        }
    }

    void CheckQRResponse()
    {
        var userId = IZSingleton<Auth>.Instance.UserId;
        Debug.Log("CheckCall " +Utilities.GetPath(RootDatabase.Child("shareQrcode").Child(userId).Child("response")));
        // Firebase raises ChildAdded once for each child already present and then for each new
        // one, so codes written before subscribing still arrive.
        RootDatabase.Child("shareQrcode").Child(userId).Child("response").ChildAdded += readQRCallBack;
    }

    void readQRCallBack(object sender, ChildChangedEventArgs args)
    {
        // Keys other than the three code names are ignored.
        switch (args.Snapshot.Key)
        {

            case "qrCodeDay":
                Debug.Log("QR " + args.Snapshot.Value);
                // The value is turned into text, encoded, and wrapped as a sprite that covers the
                // whole texture with its pivot at the centre.
                qrCodeDaySprite = Sprite.Create(generateQR(((object)args.Snapshot.Value).ToString(), textureWidth, textureHeight), new Rect(0, 0, textureWidth, textureHeight), new Vector2(0.5f, 0.5f));
                isDayTextureReady = true;
                // The spinner hides only when the arriving code is the selected one; if day
                // arrives while week is selected, the spinner stays until week arrives.
                if (selectedDuration == "day")
                {
                    waitCircle.SetActive(false);
                    changeFrameQRSprite();
                }
                break;
            case "qrCodeWeek":
                Debug.Log("QR " + args.Snapshot.Value);
                qrCodeWeekSprite = Sprite.Create(generateQR(((object)args.Snapshot.Value).ToString(), textureWidth, textureHeight), new Rect(0, 0, textureWidth, textureHeight), new Vector2(0.5f, 0.5f));
                isWeekTextureReady = true;
                if (selectedDuration == "week")
                {
                    waitCircle.SetActive(false);
                    changeFrameQRSprite();
                }
                break;
            case "qrCodeMonth":
                Debug.Log("QR " + args.Snapshot.Value);
                qrCodeMonthSprite = Sprite.Create(generateQR(((object)args.Snapshot.Value).ToString(), textureWidth, textureHeight), new Rect(0, 0, textureWidth, textureHeight), new Vector2(0.5f, 0.5f));
                isMonthTextureReady = true;
                if (selectedDuration == "month")
                {
                    waitCircle.SetActive(false);
                    changeFrameQRSprite();
                }
                break;
            default:
                break;
        }
    }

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
        // Returns the encoded image as a Color32 pixel array of the requested size.
        return writer.Write(textForEncoding);
    }

    public Texture2D generateQR(string text, int width, int height)
    {
        var encoded = new Texture2D(width, height);
        var color32 = Encode(text, width, height);
        encoded.SetPixels32(color32);
        // Apply uploads the new pixels to the GPU; until it runs, the texture does not show them.
        encoded.Apply();
        return encoded;
    }

    public void selectDuration(string duration)
    {
        selectedDuration = duration;
    }


    public void changeFrameQRSprite()
    {
        switch (selectedDuration)
        {
            case "day":
                Debug.Log("QR day selected");
                // These null checks only log; the ready flag alone decides which sprite is shown.
                if (qrCodeDaySprite == null)
                {
                    Debug.Log("day is null");
                }
                else if (qrCodeDaySprite.texture == null)
                {
                    Debug.Log("dayTexture is null");
                }
                if (isDayTextureReady)
                {
                    Debug.Log("Day texture set");
                    frameQRSprite.sprite = qrCodeDaySprite;
                }
                else
                {
                    Debug.Log("Day black");
                    frameQRSprite.sprite = blackSprite;
                }

                break;
            case "week":
                Debug.Log("QR week selected");
                if (isWeekTextureReady)
                {
                    Debug.Log("Week texture set");
                    frameQRSprite.sprite = qrCodeWeekSprite;
                }
                else
                {
                    Debug.Log("Week black");
                    frameQRSprite.sprite = blackSprite;
                }
                break;
            case "month":
                Debug.Log("QR month selected");
                if (isMonthTextureReady)
                {
                    Debug.Log("Month texture set");
                    frameQRSprite.sprite = qrCodeMonthSprite;
                }
                else
                {
                    Debug.Log("Month black");
                    frameQRSprite.sprite = blackSprite;
                }

                break;
        }
    }

    public void OnBackButtonPressed()
    {
        ShowPage("InceptorSettingsPage");
    }

    void Update()
    {
    }
}
