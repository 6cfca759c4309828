/*
 * Loads a packaged text file chosen by the page value and a two-letter language code, shows it on
 * screen and reads it aloud when the page appears. A button tap or a device shake toggles reading.
 * Turning it on reads the text again from the start under a new cancellation source. Turning it
 * off switches the icon and cancels that source. The cancellation source and the sound flag are
 * shared by appearing, disappearing, the back button and the toggle, and the voice options must be
 * set by SpeakSettings before the first reading.
 */
using PeldeLio.Translation;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Media;
using System.Threading;
using System.Linq;

namespace PeldeLio.Views;

public partial class DescriptionPageVedenti : ContentPage
{
    /// <summary>
    /// Asset name prefix: value "x" with culture "en-GB" opens "x_en.txt".
    /// </summary>
    public string valore;
    /// <summary>
    /// Replaced before each reading, so a cancel reaches only the reading begun with it.
    /// </summary>
    public CancellationTokenSource cts { get; set; }

    /// <summary>
    /// When set, picks the language of the text file and of the voice; otherwise SettingsPage's
    /// language is used.
    /// </summary>
    public static Language SelectedLanguage { get; set; }
    /// <summary>
    /// Set to true in OnAppearing, so the first shake or tap after appearing stops the reading.
    /// </summary>
    bool variabileSuono = true;
    SpeechOptions options = new SpeechOptions();



    public DescriptionPageVedenti(string ilValore)
	{
        valore = ilValore;
        InitializeComponent();
    }

    /// <summary>
    /// Chooses the voice of the selected language; OnAppearing awaits it before the first reading.
    /// </summary>
    public async Task SpeakSettings()
    {
        var locales = await TextToSpeech.GetLocalesAsync();
        Locale locale;
        // Only "it-IT" exactly picks an Italian voice; any other culture falls back to a locale
        // containing "en", or to null when the device has none.
        if((SelectedLanguage ?? SettingsPage.SelectedLanguage).Culture == "it-IT")
        {
            locale = locales.FirstOrDefault(locale => locale.Language.Contains("it"));
        }
        else
        {
            locale = locales.FirstOrDefault(locale => locale.Language.Contains("en"));
        }
        options = new SpeechOptions
        {
            Pitch = 1.1f,
            Volume = 1.0f,
            Locale = locale
        };
    }

    protected override async void OnAppearing()
    {
        ToggleShake();
        await Time();

        await SpeakSettings();

        string lingua;
        if (SelectedLanguage != null)
        {
            // Substring(0, 2) keeps the language part of the culture, such as "it" from "it-IT".
            lingua = SelectedLanguage.Culture.Substring(0, 2);
        }
        else
        {
            lingua = SettingsPage.SelectedLanguage.Culture.Substring(0, 2);
        }

        cts = new CancellationTokenSource();
        variabileSuono = true;
        Bottone.Source = "audio.svg";
        using var stream = await FileSystem.OpenAppPackageFileAsync($"{valore}_{lingua}.txt");
        using var reader = new StreamReader(stream);
        var contents = reader.ReadToEnd();
        // The text is shown before speech starts, so it is visible during the whole reading.
        testo.Text = contents;

        await TextToSpeech.Default.SpeakAsync(contents, options, cancelToken: cts.Token);
    }

    protected override bool OnBackButtonPressed()
    {
        CancelSpeech();
        return base.OnBackButtonPressed();
    }

    protected override void OnDisappearing()
    {
        cts?.Cancel();
        ToggleShake();
    }

    public void CancelSpeech()
    {
        // Treats a null source as cancelled; otherwise cancels the running reading once.
        if (cts?.IsCancellationRequested ?? true)
            return;


        cts.Cancel();
    }

    private async void OnButtonClicked(object sender, EventArgs e)
    {
        await Speak();
    }

    /// <summary>
    /// The accelerometer is shared: started and subscribed as the page appears, stopped and
    /// unsubscribed as it disappears, so a shake acts only on the page that is shown.
    /// </summary>
    private void ToggleShake()
    {
        // With no accelerometer the page has no shake control; IsMonitoring alone decides start or
        // stop, so appear and disappear calls must alternate.
        if (Accelerometer.Default.IsSupported)
        {
            if (!Accelerometer.Default.IsMonitoring)
            {
                Accelerometer.Default.ShakeDetected += Accelerometer_ShakeDetected;
                Accelerometer.Default.Start(SensorSpeed.Fastest);
            }
            else
            {
                Accelerometer.Default.Stop();
                Accelerometer.Default.ShakeDetected -= Accelerometer_ShakeDetected;
            }
        }
    }

    private async void Accelerometer_ShakeDetected(object sender, EventArgs e)
    {
        await Speak();
    }

    private async Task Speak()
    {
        // After the flip, true starts a fresh reading and false stops the current one.
        variabileSuono = !variabileSuono;
        if (variabileSuono == true)
        {
            string lingua;
            if (SelectedLanguage != null)
            {
                lingua = SelectedLanguage.Culture.Substring(0, 2);
            }
            else
            {
                lingua = SettingsPage.SelectedLanguage.Culture.Substring(0, 2);
            }

            cts = new CancellationTokenSource();
            using var stream = await FileSystem.OpenAppPackageFileAsync($"{valore}_{lingua}.txt");
            using var reader = new StreamReader(stream);
            var contents = reader.ReadToEnd();
            Bottone.Source = "audio.svg";
            await TextToSpeech.Default.SpeakAsync(contents, options, cancelToken: cts.Token);
        }
        else
        {
            // If the source is missing or already cancelled, the method returns early and the icon
            // is left unchanged, while the flag stays false for the next toggle.
            if (cts?.IsCancellationRequested ?? true)
                return;
            Bottone.Source = "audiooff.svg";
            cts.Cancel();
        }
        // After a reading this 500 ms wait begins only once SpeakAsync returns.
        await Time();
    }

    private async Task Time()
    {
        await Task.Delay(500);
    }

}
