using PeldeLio.Views;
using PhoneHost;
using Plugin.NFC;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PeldeLio.Tests;

/// <summary>Each test starts the app on the phone stand-in and uses it as a visitor would.</summary>
public class AppTests
{
    /// <summary>
    /// The caller owns the returned phone and disposes it with using, which stops the queue of its
    /// UI thread; TextWriter.Null keeps the output off the console while Do still returns it.
    /// </summary>
    static Phone Start(bool visual = false)
    {
        var phone = new Phone(TextWriter.Null);
        phone.Start();
        if (visual)
            Visual(phone);
        return phone;
    }

    /// <summary>
    /// Each Phone has its own preferences store, so the switch starts from the app's default in
    /// every test; toggling it a second time would go back to the spoken mode.
    /// </summary>
    static void Visual(Phone phone)
    {
        phone.Do("tap settings.svg");
        phone.Do("switch");
        phone.Do("back");
    }

    /// <summary>
    /// Trimming matches SpeakAsync, which prints the spoken text trimmed; for tag 3 the expected
    /// text is read from 3_it.txt.
    /// </summary>
    static string Description(string file) => File.ReadAllText(Path.Combine(AppContext.BaseDirectory, file)).Trim();

    [Fact]
    public void StartListensAndSpeaksThatNfcIsOff()
    {
        // Here NFC is turned off before Start, so the app finds it off at launch, and the speech
        // is read from what Start returns, as no Do follows it.
        using var phone = new Phone(TextWriter.Null);
        phone.Do("nfc off");
        var said = phone.Start();
        Assert.IsType<MainPage>(phone.Top);
        // A shake on the main page must leave the reader listening, even with NFC off at launch.
        phone.Do("shake");
        Assert.True(CrossNFC.Current.IsListening);
        Assert.Contains("speech (it-IT): Questo dispositivo non supporta NFC", said);
    }

    [Fact]
    public void TagOfAPointSpeaksItsDescriptionInSpokenMode()
    {
        using var phone = Start();
        // Without Visual the app is in spoken mode, so a point's tag opens DescriptionPage,
        // vibrates and speaks the Italian text.
        var said = phone.Do("tag 3");
        Assert.IsType<DescriptionPage>(phone.Top);
        Assert.Contains("vibration 0.3 s", said);
        Assert.Contains($"speech (it-IT): {Description("3_it.txt")}", said);
    }

    [Fact]
    public void TagsThatAreNoPointAlertInVisualModeOrAreIgnored()
    {
        using var phone = Start(visual: true);
        Assert.Contains("alert [Tag [04:A2:1F]] Tag vuoto!", phone.Do("tag-empty"));
        Assert.Contains("alert [NFC] Nessun NFC nelle vicinanze", phone.Do("tag-unreadable"));
        Assert.Contains("alert [Tag Info] NFC non è supportato", phone.Do("tag-unsupported"));
        // A tag whose message names no point gives no alert and leaves the main page shown.
        Assert.DoesNotContain("alert", phone.Do("tag 9"));
        Assert.IsType<MainPage>(phone.Top);
    }

    [Fact]
    public void NfcSwitchedWhileRunningIsSpokenOrAlerted()
    {
        using var phone = Start();
        // The same NFC switch is spoken in spoken mode and alerted once Visual has switched the
        // mode.
        Assert.Contains("speech (it-IT): Funzionalità non per non vedenti", phone.Do("nfc off"));
        Visual(phone);
        Assert.Contains("alert [NFC] è stato riconosciuto correttamente Attivato", phone.Do("nfc on"));
    }

    [Fact]
    public void QrCodeOfAPointShowsItsDescriptionAndTheButtonRestartsIt()
    {
        using var phone = Start(visual: true);
        phone.Do("tap qrcodeicon.svg");
        // The first code is refused with a warning while the camera keeps scanning; only the
        // second opens a point.
        var warned = phone.Do("qr 7");
        Assert.Contains("alert [Attenzione!!!] QR", warned);
        Assert.Contains("camera scanning", warned);
        var said = phone.Do("qr 4");
        Assert.IsType<DescriptionPageVedenti>(phone.Top);
        // Screen indents each line by two spaces, so this matches a label holding the whole
        // description.
        Assert.Contains($"  {Description("4_it.txt")}", said);
        // Tapping the audio button swaps its image to audiooff.svg; tapping that image speaks the
        // description again.
        Assert.Contains("[audiooff.svg]", phone.Do("tap audio.svg"));
        Assert.Contains($"speech (it-IT): {Description("4_it.txt")}", phone.Do("tap audiooff.svg"));
    }

    [Fact]
    public void RefusedCameraWarnsAndStaysOnMainPage()
    {
        using var phone = Start();
        // The refusal has to be set before the tap, as the camera permission is checked when the
        // QR page is asked for.
        phone.Do("refuse-camera");
        Assert.Contains("alert [Attenzione!!!] Questa app vuole leggere i codici QR.", phone.Do("tap qrcodeicon.svg"));
        Assert.IsType<MainPage>(phone.Top);
    }

    [Fact]
    public void QrPageTurnsTheTorchOnAndOffAndShowsItsHelp()
    {
        using var phone = Start();
        phone.Do("tap qrcodeicon.svg");
        // Tap matches a button's text exactly, so ON and OFF must be written as the buttons show
        // them.
        Assert.Contains("torch on", phone.Do("tap ON"));
        Assert.Contains("torch off", phone.Do("tap OFF"));
        Assert.Contains("animation qr_code_instruction.json", phone.Do("tap ?"));
    }

    [Fact]
    public void ShakeActsOnTheShownDescriptionPageOnly()
    {
        using var phone = Start();
        phone.Do("tag 1");
        // A shake during the speech cancels it, which SpeakAsync prints as speech stopped, and the
        // audio image turns off.
        var stopped = phone.Do("shake");
        Assert.Contains("speech stopped", stopped);
        Assert.Contains("image audiooff.svg", stopped);
        phone.Do("back");
        phone.Do("tag 2");
        // The first shake on the second page stops its speech; the second shake restarts it.
        Assert.Contains("image audiooff.svg", phone.Do("shake"));
        // Only the shown page may speak, so the popped first page must no longer react to shakes.
        var said = phone.Do("shake");
        Assert.Contains(Description("2_it.txt"), said);
        Assert.DoesNotContain(Description("1_it.txt"), said);
        // Leaving a page while it speaks cancels the speech.
        Assert.Contains("speech stopped", phone.Do("back"));
    }

    [Fact]
    public void SettingsSetTheModeAndEnglishForEveryOpenPage()
    {
        using var phone = Start();
        phone.Do("tap settings.svg");
        Assert.Contains("Ascolta una descrizione di ciò che ti circonda con testo semplice", phone.Do("switch"));
        // The finally picks Italiano again even when an assertion fails, since the later tests
        // check Italian texts.
        try
        {
            var settings = phone.Do("pick English");
            Assert.Contains("== SettingsPage: Reading Assistant ==", settings);
            Assert.Contains("Introduction to NFC", settings);
            Assert.Contains("image flag", settings);
            // The main page shown after back must already use English texts.
            Assert.Contains("  Listening", phone.Do("back"));
        }
        finally
        {
            phone.Do("tap settings.svg");
            phone.Do("pick Italiano");
        }
    }

    [Fact]
    public void MapCentresOnTheGardenWithSevenPinsAndHelp()
    {
        using var phone = Start();
        var map = phone.Do("tap mapicon.svg");
        // Place prints at most five decimals and drops trailing zeros, so a longitude of 9.38320
        // shows as 9.3832.
        Assert.Contains("map at 45.70496,9.38366; pins: Ingresso Centro Visite 45.70505,9.38291; Orto", map);
        Assert.Contains("; Bosco Livret 45.70584,9.3832", map);
        Assert.Contains("Se il pulsante è illuminato", phone.Do("tap ?"));
    }

    [Fact]
    public void LogoOpensTheInfoPageInVisualModeOnly()
    {
        // This test keeps two phones open at once, one per mode, and the using statements dispose
        // both at its end.
        using var spoken = Start();
        spoken.Do("tap brirarologo.svg");
        Assert.IsType<MainPage>(spoken.Top);
        using var visual = Start(visual: true);
        Assert.Contains("Sviluppato da", visual.Do("tap brirarologo.svg"));
        Assert.IsType<SelravanPage>(visual.Top);
    }

    [Fact]
    public void HelpOnTheMainPageShowsTheNfcPopup()
    {
        using var phone = Start();
        // The help button opens a popup, and while it is open the screen dump lists the popup's
        // content instead of the page's.
        Assert.Contains("animation nfc.json", phone.Do("tap ?"));
    }
}
