/*
 * Turns NFC tag reads into navigation to point-of-interest pages. Each time the page appears it
 * sets up the text-to-speech options, reports when NFC is unavailable or disabled, and then, after
 * a short delay, attaches the CrossNFC event handlers; on platforms other than iOS it also starts
 * listening. User feedback is shown as an alert dialog when the "toggle" preference is true and is
 * spoken aloud otherwise. Every navigation push in this class first detaches the NFC handlers, and
 * they are attached again on the next appearing.
 */
using PeldeLio.Translation;
using System;
using System.Linq;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls;
using Plugin.NFC;
using System.Threading.Tasks;
using BarcodeScanner.Mobile;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Devices;
using Microsoft.Maui.ApplicationModel;
using PeldeLio.Views;
using PeldeLio.Popups;

namespace PeldeLio
{
    public partial class MainPage : ContentPage
    {
        public const string ALERT_TITLE = "NFC";
        public const string MIME_TYPE = "application/com.companyname.nfcsample";

        /// <summary>
        /// Guards SubscribeEvents against attaching handlers twice; UnsubscribeEvents resets it to
        /// false.
        /// </summary>
        bool _eventsAlreadySubscribed = false;
        /// <summary>
        /// Set only in OnAppearing when NFC is supported. It decides whether listening starts
        /// automatically and whether the iOS session-cancelled handler is attached or detached.
        /// </summary>
        bool _isDeviceiOS = false;

        bool _deviceIsListening = false;
        bool _nfcIsEnabled = false;

        /// <summary>
        /// Tag payloads accepted as points, compared by exact string equality with the first
        /// record's message.
        /// </summary>
        string[] pointIds = new[] { "1", "2", "3", "4", "5"};

        /// <summary>
        /// Holds default speech settings until SpeakSettings replaces it on each appearing.
        /// </summary>
        SpeechOptions options = new SpeechOptions();

        public MainPage()
        {
            //limita la fotocamera ai soli QR code
            BarcodeScanner.Mobile.Methods.SetSupportBarcodeFormat(BarcodeFormats.QRCode);
            LocalizationResourceManager = LocalizationResourceManager.Instance;
            InitializeComponent();
        }
        public LocalizationResourceManager LocalizationResourceManager { get; }

        /// <summary>
        /// Picks the first device locale whose language contains "it" when the selected culture is
        /// exactly "it-IT", and "en" otherwise. If nothing matches, FirstOrDefault yields null and
        /// the options carry no locale.
        /// </summary>
        public async Task SpeakSettings()
        {
            var locales = await TextToSpeech.GetLocalesAsync();

            // Filtra la lista delle locali in base alla lingua selezionata
            Locale locale;
            if (SettingsPage.SelectedLanguage.Culture == "it-IT")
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

        public bool DeviceIsListening
        {
            get => _deviceIsListening;
            set { _deviceIsListening = value; OnPropertyChanged(nameof(DeviceIsListening)); }
        }

        public bool NfcIsEnabled
        {
            get => _nfcIsEnabled;
            // NfcIsDisabled is computed from this value, so both notifications are raised to keep
            // bindings to either property current.
            set { _nfcIsEnabled = value; OnPropertyChanged(nameof(NfcIsEnabled)); OnPropertyChanged(nameof(NfcIsDisabled)); }
        }

        public bool NfcIsDisabled { get { return !NfcIsEnabled; } }

        /// <summary>
        /// Runs on every appearing, including returns from pushed pages, which is how the handlers
        /// detached before navigation get attached again.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await SpeakSettings();

            CrossNFC.Legacy = false;

            if (CrossNFC.IsSupported)
            {
                // An unavailable adapter is only reported; the code still reads the enabled state
                // and goes on to start listening.
                if (!CrossNFC.Current.IsAvailable)
                {
                    // A true "toggle" preference selects alert dialogs, and false selects spoken
                    // messages; the same choice is repeated in the handlers below.
                    if(Preferences.Default.Get("toggle",false))
                    {
                        await ShowAlert(LocalizationResourceManager["!NFC"].ToString());
                    }
                    else
                    {
                        await TextToSpeech.Default.SpeakAsync(LocalizationResourceManager["!NFC"].ToString(), options);
                    }
                }

                NfcIsEnabled = CrossNFC.Current.IsEnabled;

                if(!NfcIsEnabled)
                {
                    if(Preferences.Default.Get("toggle", false))
                    {
                        await ShowAlert(LocalizationResourceManager["NFCDisabled"].ToString());
                    }
                    else
                    {
                        await TextToSpeech.Default.SpeakAsync(LocalizationResourceManager["NFCDisabled"].ToString(), options);
                    }
                }

                // Must be set before AutoStartAsync, because StartListeningIfNotiOS and
                // SubscribeEvents read this flag.
                if (DeviceInfo.Platform == DevicePlatform.iOS)
                    _isDeviceiOS = true;

                // With ConfigureAwait(false), the code after this may resume off the UI thread,
                // which is why BeginListening marshals its NFC calls onto the main thread.
                await AutoStartAsync().ConfigureAwait(false);
            }
        }

        async Task AutoStartAsync()
        {
            // Waits 500 ms after the startup checks before subscribing or listening.
            await Task.Delay(500);
            await StartListeningIfNotiOS();
        }

        private void SubscribeEvents()
        {
            if (_eventsAlreadySubscribed)
            {
                // Detaching first means a repeated call never leaves the same handler attached
                // twice.
                UnsubscribeEvents();
            }

            _eventsAlreadySubscribed = true;

            CrossNFC.Current.OnMessageReceived += Current_OnMessageReceived;
            CrossNFC.Current.OnNfcStatusChanged += Current_OnNfcStatusChanged;
            CrossNFC.Current.OnTagListeningStatusChanged += Current_OnTagListeningStatusChanged;

            // Unsubscribing tests the same flag, so the attach and the detach stay paired as long
            // as the flag does not change between them.
            if (_isDeviceiOS)
                CrossNFC.Current.OniOSReadingSessionCancelled += Current_OniOSReadingSessionCancelled;
        }

        private void UnsubscribeEvents()
        {
            CrossNFC.Current.OnMessageReceived -= Current_OnMessageReceived;
            CrossNFC.Current.OnNfcStatusChanged -= Current_OnNfcStatusChanged;
            CrossNFC.Current.OnTagListeningStatusChanged -= Current_OnTagListeningStatusChanged;

            if (_isDeviceiOS)
                CrossNFC.Current.OniOSReadingSessionCancelled -= Current_OniOSReadingSessionCancelled;

            _eventsAlreadySubscribed = false;
        }

        private void Current_OnTagListeningStatusChanged(bool isListening)
        {
            DeviceIsListening = isListening;
        }

        private async void Current_OnNfcStatusChanged(bool isEnabled)
        {
            NfcIsEnabled = isEnabled;
            if(Preferences.Default.Get("toggle",false))
            {
                // Builds "NFCHasBeen" + " " + the "Enabled" or "Disabled" text + a trailing space;
                // the spoken branch uses separate long-form strings instead.
                await ShowAlert(LocalizationResourceManager["NFCHasBeen"].ToString() + " " + (isEnabled ? LocalizationResourceManager["Enabled"].ToString() : LocalizationResourceManager["Disabled"].ToString()) + " ");
            }
            else
            {
                if (NfcIsEnabled)
                {
                    await TextToSpeech.Default.SpeakAsync(LocalizationResourceManager["EnabledLong"].ToString(), options);
                }
                else
                {
                    await TextToSpeech.Default.SpeakAsync(LocalizationResourceManager["DisabledLong"].ToString(), options);

                }
            }
        }

        private async void Current_OnMessageReceived(ITagInfo tagInfo)
        {
            // A null tag always raises an alert, whatever the "toggle" preference says.
            if (tagInfo == null)
            {
               await ShowAlert(LocalizationResourceManager["TagNotFound"].ToString());
                return;
            }

            // Formats the identifier bytes as hex joined by ":". When that comes out blank, the
            // title falls back to "Tag Info", and ShowAlert uses the given title.
            var serialNumber = NFCUtils.ByteArrayToHexString(tagInfo.Identifier, ":");
         string? title = !string.IsNullOrWhiteSpace(serialNumber)
                ? $"Tag [{serialNumber}]"
                : "Tag Info";

            if (!tagInfo.IsSupported)
            {
                await ShowAlert(LocalizationResourceManager["NFCNotSupported"].ToString(), title);
            }
            else if (tagInfo.IsEmpty)
            {
                await ShowAlert(LocalizationResourceManager["TagEmpty"].ToString(), title);
            }
            else
            {
                // Only the first NDEF record is read; the tag is ignored unless its text payload
                // is one of the five point-of-interest ids in pointIds.
                var record = tagInfo.Records[0];
                // Messages outside pointIds, such as foreign tags, are silently dropped with no alert
                // or speech.
                if (pointIds.Contains(record.Message))
                {
                    // Detaches the handlers before the delay and the push, so tags read during the
                    // transition are not handled; OnAppearing attaches them again on return.
                    UnsubscribeEvents();

                    await Task.Delay(500);

                    // A 0.3-second vibration confirms a recognized point.
                    Vibration.Default.Vibrate(TimeSpan.FromSeconds(0.3));

                    if (Preferences.Default.Get("toggle",false))
                    {
                        // Both description pages receive the matched id string; the "toggle"
                        // preference chooses which one is shown.
                        await Navigation.PushAsync(new DescriptionPageVedenti(record.Message));
                    }
                    else
                    {
                        await Navigation.PushAsync(new DescriptionPage(record.Message));
                    }
                }
            }
        }

        private void Current_OniOSReadingSessionCancelled(object? sender, EventArgs e)
        {
            Debug("iOS NFC Session has been cancelled");
        }

        async void Button_Clicked_StartListening(object sender, System.EventArgs e)
        {

            await BeginListening();
        }

        string GetMessage(NFCNdefRecord record)
        {
            var message = "Message: " + record.Message;

            return message;
        }

        void Debug(string message)
        {

        }

        /// <summary>
        /// A null or whitespace title falls back to ALERT_TITLE.
        /// </summary>
        Task ShowAlert(string message, string? title = null)
        {
            return DisplayAlert(string.IsNullOrWhiteSpace(title) ? ALERT_TITLE : title, message, "OK");
        }

        async Task StartListeningIfNotiOS()
        {
            // On iOS only the handlers are attached; listening starts when the start-listening
            // button calls BeginListening.
            if (_isDeviceiOS)
            {
                SubscribeEvents();
                return;
            }

            await BeginListening();
        }

        async Task BeginListening()
        {
            try
            {
                // Queues the subscription and the StartListening call onto the main thread,
                // because callers may arrive from a background continuation.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    SubscribeEvents();

                    CrossNFC.Current.StartListening();
                });
            }
            catch (System.Exception ex)
            {
               await ShowAlert(ex.Message);
            }
        }

        async void QrCode_Clicked(System.Object sender, System.EventArgs e)
        {
            // Only when camera permission is granted are the NFC handlers detached and the QR page
            // pushed; a refusal shows a warning that joins the QrAuth and CameraAuth texts on two
            // lines.
            if (await BarcodeScanner.Mobile.Methods.AskForRequiredPermission())
            {
                UnsubscribeEvents();
                await Navigation.PushAsync(new QrCodePage());
            }
            else
            {
                await DisplayAlert(
                    LocalizationResourceManager["Warning"].ToString(), LocalizationResourceManager["QrAuth"].ToString() + "\n" + LocalizationResourceManager["CameraAuth"].ToString(), "Ok");
            }
        }
        async void settings_Clicked(System.Object sender, System.EventArgs e)
        {
            UnsubscribeEvents();
            await Navigation.PushAsync(new SettingsPage());
        }

        async void BriraRo_Clicked(System.Object sender, System.EventArgs e)
        {
           // Does nothing unless the "toggle" preference is true.
           if(Preferences.Default.Get("toggle",false)) 
            {
                UnsubscribeEvents();
                await Navigation.PushAsync(new SelravanPage());
            }
        }

        async void Mappa_Clicked(System.Object sender, System.EventArgs e)
        {
            UnsubscribeEvents();
            await Navigation.PushAsync(new MapPage());
        }

        void HelpButton_Clicked(System.Object sender, System.EventArgs e)
        {
            ShowPopup();
        }

        void ShowPopup()
        {
            // Given an argument, this call resolves to the CommunityToolkit popup extension and
            // not to this parameterless method.
            this.ShowPopup(new HelpNFCPopup());
        }
    }
}
