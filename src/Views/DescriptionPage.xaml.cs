/*
 * Loads a packaged text file chosen by the page value and a two-letter language code, and reads it
 * aloud with text-to-speech each time the page appears. A button tap or a device shake toggles
 * reading. Turning it on reads the whole file again from the start under a new cancellation
 * source. Turning it off cancels that source and shows the muted icon. The cancellation source and
 * the sound flag are shared by appearing, disappearing, the back button and the toggle.
 * OnAppearing awaits SpeakSettings before speaking, so the options already hold the chosen voice.
 */
using PeldeLio.Translation;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Media;
using System.Threading;
using System.Linq;

namespace PeldeLio.Views;

public partial class DescriptionPage : ContentPage
{
   /// <summary>
   /// First part of the asset name: with value "x" and culture "it-IT" the file opened is
   /// "x_it.txt".
   /// </summary>
   public string valore;
    /// <summary>
    /// A new source is created before each reading, so cancelling it stops only the reading started
    /// with it.
    /// </summary>
    public CancellationTokenSource cts { get; set; }
    /// <summary>
    /// When set, picks the language of the text file and of the voice; otherwise the language from
    /// SettingsPage is used.
    /// </summary>
    public static Language SelectedLanguage { get; set; }
    /// <summary>
    /// True while reading is on; OnAppearing resets it to true so the first toggle after appearing
    /// turns sound off.
    /// </summary>
    bool variabileSuono = true;
    SpeechOptions options = new SpeechOptions();



    public DescriptionPage(string ilValore)
	{
        valore = ilValore;
        InitializeComponent();
	}

    public async Task SpeakSettings()
    {
        var locales = await TextToSpeech.GetLocalesAsync();
        Locale locale;
        // Only the exact culture "it-IT" asks for an Italian voice; every other culture takes the
        // first locale whose language contains "en", and FirstOrDefault gives null when none
        // matches.
        if ((SelectedLanguage ?? SettingsPage.SelectedLanguage).Culture == "it-IT")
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
            // The first two characters of a culture such as "en-US" give "en", the file suffix.
            lingua = SelectedLanguage.Culture.Substring(0, 2);
        }
        else
        {
            lingua = SettingsPage.SelectedLanguage.Culture.Substring(0, 2);
        }

        cts = new CancellationTokenSource();
        variabileSuono = true;
        Immagine.Source = "audio.svg";
        using var stream = await FileSystem.OpenAppPackageFileAsync($"{valore}_{lingua}.txt");
        using var reader = new StreamReader(stream);
        var contents = reader.ReadToEnd();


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
        // A null source counts as already cancelled, so with no reading started this returns
        // without touching anything.
        if (cts?.IsCancellationRequested ?? true)
            return;


        cts.Cancel();
    }

    private async void OnButtonClicked(object sender, EventArgs e)
    {
        await Speak();
    }

    /// <summary>
    /// Called as the page appears and as it disappears: starts the shared sensor and subscribes, then
    /// stops it and unsubscribes, so a shake acts only on the description page that is shown.
    /// </summary>
    private void ToggleShake()
    {
        // The direction depends only on IsMonitoring, so appear and disappear calls must alternate
        // for each page to undo its own subscription.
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

    private async Task Speak()
    {
        // The flag is flipped first: true now means start reading, false means stop.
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
            Immagine.Source = "audio.svg";
            await TextToSpeech.Default.SpeakAsync(contents, options, cancelToken: cts.Token);
        }
        else
        {
            // With no active source this returns before the icon changes and before the delay, yet
            // the flag stays false, so the next toggle starts reading.
            if (cts?.IsCancellationRequested ?? true)
                return;
            cts.Cancel();
            Immagine.Source = "audiooff.svg";

        }
        // On the reading branch this delay runs only after SpeakAsync has returned.
        await Time();

    }

    private async void Accelerometer_ShakeDetected(object sender, EventArgs e)
    {
       await Speak();
    }

    private async Task Time()
    {
        await Task.Delay(500);
    }
}
