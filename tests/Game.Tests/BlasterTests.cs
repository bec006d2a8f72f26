/*
 * Exercises the blaster flows against the device named with --blaster and the image given to the
 * camera with --camera: QR pairing, connection, reconnection after a drop, the bytes written for
 * each command, forgetting the blaster, the battery display that gates quick match, the share and
 * sell QR pages and the test-bench scene. Scripted "blaster" and "bluetooth" commands change the
 * device and the radio while the app runs. Asserts read the log the runs return ("BLE write ..."
 * lines), PlayerPrefs, the Blaster state and the singleton managers. ScanFromAnonymousStart and
 * Secured reach the usual starting points, and Decode reads a QR code back from a texture shown in
 * the UI.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using startechplus.ble;
using UnityEngine;
using Xunit;
using ZXing;

public class BlasterTests
{
    /// <summary>
    /// Images under the test output's data folder: the first holds a QR code, the second holds
    /// none.
    /// </summary>
    static readonly string QrImage = Path.Combine(System.AppContext.BaseDirectory, "data", "inceptor-qr.png");
    static readonly string NoCodeImage = Path.Combine(System.AppContext.BaseDirectory, "data", "no-code.png");

    /// <summary>A first start up to the anonymous session, then the add-blaster page's scan.</summary>
    static string ScanFromAnonymousStart(params string[] options)
    {
        // Returns the start log joined with the run log, so callers can search both at once.
        return Session.StartInMain(null, options) + Session.Run("call GlobalGameManager GlobalGameManager.HidedisclaimerGPS", "wait 8",
            "call PageManager PageManager.ShowPage AddInceptorPage", "wait 1", "call UIRoot/AddInceptorPage UIAddInceptorPage.OnScanQRCodeButtonPressed");
    }

    /// <summary>A signed-up user whose blaster has connected and been secured.</summary>
    static string Secured()
    {
        // The 10 extra seconds give the blaster time to connect and be secured before a test
        // begins.
        return Session.SignedUp("ann@x.io", "secret12", "ann", "--location", "45.0,9.0", "--blaster", "Inceptor-7") + Session.Run("wait 10");
    }

    [Fact]
    public void PairingByQrCodeConnectsToTheBlasterInReach()
    {
        string log = ScanFromAnonymousStart("--blaster", "Inceptor-7", "--camera", QrImage);
        log += Session.Run("wait 2");
        // Reading the code sets the CanUseInceptor flag to 1 within 2 seconds.
        Assert.Contains("[FIOQRDecodeTest] code read: INCEPTOR-0001", log);
        Assert.Equal(1, PlayerPrefs.GetInt("CanUseInceptor"));

        // Eight more seconds cover the PAIR write and the bond; the bonded peripheral's id is
        // stored as currentInceptor.
        log += Session.Run("wait 8");
        Assert.Contains("BLE write PAIR 00", log);
        Assert.True(Blaster.Bonded);
        Assert.Equal(Blaster.PeripheralId, PlayerPrefs.GetString("currentInceptor"));
        Assert.True(Session.Shown("UIRoot/MainMenu"));
    }

    [Fact]
    public void PairingFailsWithoutACodeOrWithoutBluetooth()
    {
        // With no code in the image the scan page is still up after 5 seconds and gives way to the
        // failure page by 12 seconds, without setting the flag.
        ScanFromAnonymousStart("--blaster", "Inceptor-7", "--camera", NoCodeImage);
        Session.Run("wait 5");
        Assert.True(Session.Shown("UIRoot/ScanQRCodePage"));
        Session.Run("wait 7");
        Assert.True(Session.Shown("UIRoot/ScanQRCodeFailurePage"));
        Assert.False(PlayerPrefs.HasKey("CanUseInceptor"));

        Session.StartInMain(null, "--blaster", "Inceptor-7", "--camera", QrImage);
        // The radio is switched off before the disclaimer, so the scan ends on the pairing failure
        // page with no bond.
        Session.Run("bluetooth off", "call GlobalGameManager GlobalGameManager.HidedisclaimerGPS", "wait 8",
            "call PageManager PageManager.ShowPage AddInceptorPage", "wait 1", "call UIRoot/AddInceptorPage UIAddInceptorPage.OnScanQRCodeButtonPressed", "wait 4");
        Assert.True(Session.Shown("UIRoot/PairingFailurePage"));
        Assert.False(Blaster.Bonded);

        // Bluetooth on again, Try again starts Bluetooth anew and pairs.
        Session.Run("bluetooth on", "call UIRoot/PairingFailurePage UIPairingFailurePage.OnTryAgainButtonPressed", "wait 10");
        Assert.True(Blaster.Bonded);
    }

    [Fact]
    public void SignedInUserConnectsSubscribesHitsAndReconnectsAfterADrop()
    {
        // The secured blaster logs the secured call and an LED write, and the app stores the
        // blaster's serial under activation in the private record.
        string log = Secured();
        Assert.Contains("[BleManagerV2] calling BleDeviceSecured", log);
        Assert.Contains("BLE write LED", log);
        Assert.True(IZSingleton<InceptorManagerv2>.Instance.IsInceptorReady);
        Assert.Equal("INC", ((string)Session.Database()["usersPrivate"][Auth.Instance.UserId]["activation"]["serial"]).Substring(0, 3));

        byte[] hit = null;
        // The handler keeps the raw payload; the hit command's hex "070502" must arrive as the
        // bytes 7, 5, 2.
        IZSingleton<InceptorManagerv2>.Instance.OnHitInceptor += (peripheral, service, characteristic, data) => hit = data;
        Session.Run("blaster hit 070502", "wait 0.5");
        Assert.Equal(new byte[] { 7, 5, 2 }, hit);

        // Runs on the main thread; null takes the blaster out of reach, which the game manager
        // logs as a disconnect within 2 seconds.
        Engine.RunOnMain(() => Blaster.BlasterInReach(null));
        log = Session.Run("wait 2");
        Assert.Contains("[GlobalGameManager] OnInceptorDisconnected", log);
        // Bringing the same name back into reach reconnects and reruns service discovery within 15
        // seconds, leaving the blaster ready again.
        Engine.RunOnMain(() => Blaster.BlasterInReach("Inceptor-7"));
        log = Session.Run("wait 15");
        Assert.Contains("[BleManagerv2] OnDiscoverServicesCompleted", log);
        Assert.True(IZSingleton<InceptorManagerv2>.Instance.IsInceptorReady);

        // Bluetooth off drops the link; on again, the reconnect sends the config again.
        Session.Call(() => IZSingleton<InceptorManagerv2>.Instance.Config(1, 2, 0, 0, 100, () => { }));
        log = Session.Run("bluetooth off", "wait 2");
        Assert.Contains("[GlobalGameManager] OnInceptorDisconnected", log);
        Assert.True(Session.Shown("UIRoot/MainMenu/FightTab/batteryManager/disconnectedIcon"));
        log = Session.Run("bluetooth on", "wait 20");
        Assert.Contains("[InceptorConfigManager] inceptor REconnected", log);
        Assert.Contains("BLE write CONFIG 0102000064", log);
    }

    [Fact]
    public void CommandsWriteTheBytesTheAppComposesAndAResentConfigKeepsLifeAndDeaths()
    {
        Secured();
        InceptorManagerv2 inceptor = IZSingleton<InceptorManagerv2>.Instance;
        // The arguments 1, 70, 5, 3, 100 go out as 01 3F 01 03 64, so the second and third values
        // are not written as given; the test pins the bytes the app composes.
        string log = Session.Call(() => inceptor.Config(1, 70, 5, 3, 100, () => { }));
        Assert.Contains("BLE write CONFIG 01" + "3F" + "01" + "03" + "64", log);
        // The overload without values resends the same bytes, and ConfigData still holds Life 100
        // and DeathCount 3.
        log = Session.Call(() => inceptor.Config(() => { }));
        Assert.Contains("BLE write CONFIG 013F010364", log);
        Assert.Equal(100, inceptor.ConfigData.Life);
        Assert.Equal(3, inceptor.ConfigData.DeathCount);

        log = Session.Call(() => inceptor.Play(() => { }));
        Assert.Contains("BLE write PLAY 01", log);

        int battery = -1;
        string serial = null;
        // Both reads start on the main thread and answer through callbacks, hence the wait before
        // the values are checked.
        Engine.RunOnMain(() =>
        {
            inceptor.ReadBatteryLevel(level => battery = level);
            inceptor.ReadSerial(s => serial = s);
        });
        Session.Run("wait 0.5");
        Assert.Equal(Blaster.BatteryLevel, battery);
        Assert.Equal(Blaster.SerialNumber, serial);
        // The secured blaster's battery is read by the config manager too.
        Assert.Equal(Blaster.BatteryLevel, IZSingleton<InceptorConfigManager>.Instance.batteryLevel);
    }

    [Fact]
    public void BlasterSettingsForgetTheBlasterAfterConfirming()
    {
        Secured();
        // Forgetting asks first, in a popup titled Forget Inceptor.
        Session.Run("call PageManager PageManager.ShowPage InceptorSettingsPage", "wait 1", "call UIRoot/InceptorSettingsPage UIInceptorSettingsPage.OnResetInceptorPressed");
        Assert.Equal("Forget Inceptor", Session.Text("PopupManager/messageBox/title"));

        // Confirming unbonds, disconnects and leaves currentInceptor as an empty string.
        Session.Run("call PopupManager/messageBox/buttonContainer/ButtonPrefab(Clone) Button.onClick.Invoke", "wait 1");
        Assert.False(Blaster.Bonded);
        Assert.False(IZSingleton<BleManagerv2>.Instance.isConnected);
        Assert.Equal("", PlayerPrefs.GetString("currentInceptor"));

        // Reconnection pairs again within 10 seconds, after which the share page opens from the
        // same settings page.
        Session.Run("call UIRoot/InceptorSettingsPage UIInceptorSettingsPage.OnReconnectionPressed", "wait 10");
        Assert.True(IZSingleton<InceptorManagerv2>.Instance.IsInceptorReady);
        Session.Run("call UIRoot/InceptorSettingsPage UIInceptorSettingsPage.OnShareQRCodePressed", "wait 1");
        Assert.True(Session.Shown("UIRoot/ShareQRCode"));
    }

    [Fact]
    public void HomeTabShowsTheBatteryAndRefusesQuickMatchUntilTheBlasterIsReady()
    {
        // Signed up without --blaster, so quick match is refused with a connecting notice.
        Session.SignedUp("ann@x.io", "secret12", "ann", "--location", "45.0,9.0");
        Session.Run("call UIRoot/MainMenu/FightTab UIFightPage.OnQuickMatchButtonPressed", "wait 1");
        Assert.Equal("Connecting Inceptor", Session.Text("UIRoot/NotificationBar/uiText"));

        Session.Run("call UIRoot/MainMenu/FightTab UIFightPage.OnOptionsButtonPressed", "wait 1");
        Assert.True(Session.Shown("UIRoot/OptionPage"));

        // The banner link is seeded in the config tree before a restart, because the app reads it
        // at startup.
        Session.Run("db config/localization/English/banner_url \"https://shop.test/buy\"");
        Session.Restart("--location", "45.0,9.0");
        string log = Session.Run("wait 25", "call UIRoot/MainMenu/FightTab/buyNowBanner BuyNowLinker.OnBuyNowClick");
        Assert.Contains("Application.OpenURL https://shop.test/buy", log);

        // Signs up again, this time with the blaster; after 12 more seconds the battery shows four
        // cells.
        Secured();
        Session.Run("wait 12");
        Assert.Equal(4, Cells());

        // 55%: two cells and quick match refused; full: five cells and the quick match page.
        Session.Run("blaster battery 55", "wait 31");
        Assert.Equal(2, Cells());
        Session.Run("call UIRoot/MainMenu/FightTab UIFightPage.OnQuickMatchButtonPressed", "wait 1");
        Assert.False(Session.Shown("UIRoot/QuickMatchPage"));
        // Away to the options and back: the hidden cells still show once the battery is full.
        Session.Run("call UIRoot/MainMenu/FightTab UIFightPage.OnOptionsButtonPressed", "wait 1", "call PageManager PageManager.ShowPage MainMenu", "wait 1");
        Session.Run("blaster battery 100", "wait 31");
        Assert.Equal(5, Cells());
        Session.Run("call UIRoot/MainMenu/FightTab UIFightPage.OnQuickMatchButtonPressed", "wait 1");
        Assert.True(Session.Shown("UIRoot/QuickMatchPage"));
    }

    /// <summary>
    /// Counts how many of Cell1 to Cell5 are shown, from 0 to 5.
    /// </summary>
    static int Cells()
    {
        return Enumerable.Range(1, 5).Count(i => Session.Shown("UIRoot/MainMenu/FightTab/batteryManager/cellContainer/Cell" + i));
    }

    [Fact]
    public void ShareAndSellPagesDrawTheCodesTheBackEndAnswers()
    {
        Secured();
        string uid = Auth.Instance.UserId;
        // The page's request is answered in shareQrcode under the uid, and the drawn sprite must
        // decode to that day code.
        Session.Run("call PageManager PageManager.ShowPage ShareQRCode", "wait 1", "call UIRoot/ShareQRCode UIShareQRCodePage.AskQRCode", "wait 1");
        string dayCode = (string)Session.Database()["shareQrcode"][uid]["response"]["qrCodeDay"];
        Assert.Equal(dayCode, Decode(GameObject.Find("UIRoot/ShareQRCode/frameQRSprite").GetComponent<UnityEngine.UI.Image>().sprite.texture));

        // The sell page reads its code from sellQrcode under the uid.
        Session.Run("call PageManager PageManager.ShowPage SellQRCode", "wait 1", "call UIRoot/SellQRCode UISellQRCodePage.AskQRCode", "wait 1");
        string sellCode = (string)Session.Database()["sellQrcode"][uid]["qrcode"];
        Assert.Equal(sellCode, Decode(GameObject.Find("UIRoot/SellQRCode/frameQRSprite").GetComponent<UnityEngine.UI.Image>().sprite.texture));

        // Another ask, answered and removed, leaves the watch on the code, whose removal hands the blaster over.
        Session.Run("db sellQrcode/" + uid + "/ask \"qrcode\"", "wait 1", "db sellQrcode/" + uid + "/qrcode null", "wait 1");
        Assert.False(IZSingleton<BleManagerv2>.Instance.isConnected);
        Assert.True(Session.Shown("UIRoot/MainMenu"));
    }

    static string Decode(Texture2D texture)
    {
        // Drops alpha and packs the pixels as RGB24 bytes, the layout given to the luminance
        // source.
        Color32[] pixels = texture.GetPixels32();
        byte[] rgb = pixels.SelectMany(p => new[] { p.r, p.g, p.b }).ToArray();
        Result result = new BarcodeReaderGeneric().Decode(new RGBLuminanceSource(rgb, texture.width, texture.height, RGBLuminanceSource.BitmapFormat.RGB24));
        // Null when ZXing finds no code, which fails the equality assert above.
        return result == null ? null : result.Text;
    }

    [Fact]
    public void TestBenchConnectsConfiguresShootsAndLogsHits()
    {
        // Starts straight in the configuration scene instead of the main flow, with the blaster in
        // reach.
        Session.Start(null, "--blaster", "Inceptor-7", "--scene", Global.InceptorConfigurationSceneName);
        Session.Run("wait 1", "call InceptorTestManager InceptorTestManager.Connect", "wait 8");
        Assert.Contains("inceptor connected " + Blaster.PeripheralId, Session.Text("InceptorTestManager/debugLogger"));

        // The five typed values 7, 2, 1, 0, 100 must appear in hex as "07:02:01:00:64" and be
        // written as those same bytes.
        Session.Run("type CONFIGComposer/Input0 7", "type CONFIGComposer/Input1 2", "type CONFIGComposer/Input2 1", "type CONFIGComposer/Input3 0", "type CONFIGComposer/Input4 100");
        Assert.Equal("07:02:01:00:64", GameObject.Find("CONFIGComposer/results").GetComponent<UnityEngine.UI.InputField>().text);
        string log = Session.Run("call InceptorTestManager InceptorTestManager.ConfigNewUI", "wait 0.5");
        Assert.Contains("BLE write CONFIG 0702010064", log);

        // Each key press adds one hex digit, two per byte: Key1 then Key2 make "12", and the next
        // six presses fill 05, 01, 01, giving SHOOT 12050101.
        log = Session.Run("call InceptorTestManager/keys/Key1 Button.onClick.Invoke", "call InceptorTestManager/keys/Key2 Button.onClick.Invoke");
        Assert.Equal("12", Session.Text("InceptorTestManager/Byte0"));
        foreach (string key in new[] { "Key0", "Key5", "Key0", "Key1", "Key0", "Key1" })
            Session.Run("call InceptorTestManager/keys/" + key + " Button.onClick.Invoke");
        log = Session.Run("call InceptorTestManager InceptorTestManager.Shoot", "wait 0.5");
        Assert.Contains("BLE write SHOOT 12050101", log);

        // The hit logger prints the payload bytes as decimal numbers.
        Session.Run("blaster hit 0102030405060708", "wait 0.5");
        Assert.Contains("-> 1  2  3  4  5  6  7  8", Session.Text("InceptorTestManager/dataHitsLogger"));

        // The LED colour chosen in the dropdown, by its name.
        log = Session.Run("call InceptorTestManager/colorSelecter Dropdown.set_value 3", "call InceptorTestManager InceptorTestManager.ChangeLedColor", "wait 0.5");
        Assert.Contains("BLUE", log);
        Assert.Contains("BLE write LED 6300000000000400", log);
    }
}
