// Part of the phone stand-in: the Essentials services that the platform gives a MAUI app, here
// printing what a phone would do (speak, vibrate) and reading the app's package files from the
// program's folder.
using System.Reflection;

namespace PhoneHost;

sealed class Devices(Phone phone) : IPreferences, ITextToSpeech, IFileSystem, IVibration, IAccelerometer
{
    readonly Dictionary<string, object?> _preferences = [];

    public void Install()
    {
        Set(typeof(Preferences), "SetDefault");
        Set(typeof(TextToSpeech), "SetDefault");
        Set(typeof(FileSystem), "SetCurrent");
        Set(typeof(Vibration), "SetDefault");
        Set(typeof(Accelerometer), "SetDefault");
    }

    void Set(Type type, string method) =>
        type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, [this]);

    /// <summary>
    /// Every sharedName is ignored here, so all names share one store, unlike MAUI Preferences,
    /// which keeps a separate store for each shared name.
    /// </summary>
    public bool ContainsKey(string key, string? sharedName = null) => _preferences.ContainsKey(key);
    public void Remove(string key, string? sharedName = null) => _preferences.Remove(key);
    public void Clear(string? sharedName = null) => _preferences.Clear();
    public void Set<T>(string key, T value, string? sharedName = null) => _preferences[key] = value;
    public T Get<T>(string key, T defaultValue, string? sharedName = null) =>
        _preferences.TryGetValue(key, out var value) ? (T)value! : defaultValue;

    static Locale Voice(string language, string country, string name) =>
        (Locale)Activator.CreateInstance(typeof(Locale), BindingFlags.NonPublic | BindingFlags.Instance, null,
            [language, country, name, $"{language}-{country}"], null)!;

    /// <summary>
    /// This stub always gives the same two voices, where MAUI gives the voices installed on the
    /// device.
    /// </summary>
    public Task<IEnumerable<Locale>> GetLocalesAsync() =>
        Task.FromResult<IEnumerable<Locale>>([Voice("it", "IT", "Italiano"), Voice("en", "US", "English")]);

    /// <summary>Speaks until the token stops it or the phone ends the speech after the next command.</summary>
    public async Task SpeakAsync(string text, SpeechOptions? options = null, CancellationToken cancelToken = default)
    {
        if (cancelToken.IsCancellationRequested)
            return;
        var voice = options?.Locale is { } locale ? $"{locale.Language}-{locale.Country}" : "default voice";
        phone.Print($"speech ({voice}): {text.Trim()}");
        try
        {
            await phone.Speech(cancelToken);
        }
        catch (OperationCanceledException)
        {
            phone.Print("speech stopped");
        }
    }

    public string CacheDirectory => Path.GetTempPath();
    public string AppDataDirectory => AppContext.BaseDirectory;
    public Task<Stream> OpenAppPackageFileAsync(string filename) =>
        Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));
    public Task<bool> AppPackageFileExistsAsync(string filename) =>
        Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));

    public bool IsSupported => true;
    public void Vibrate() => Vibrate(TimeSpan.FromMilliseconds(500));
    public void Vibrate(TimeSpan duration) => phone.Print($"vibration {duration.TotalSeconds:0.0#} s");
    public void Cancel() { }

    public bool IsMonitoring { get; private set; }
    /// <summary>
    /// Handlers are dropped and no reading is ever raised, unlike MAUI, which reports readings
    /// while monitoring; shakes come only from Shake.
    /// </summary>
    public event EventHandler<AccelerometerChangedEventArgs>? ReadingChanged { add { } remove { } }
    public event EventHandler? ShakeDetected;
    public void Start(SensorSpeed sensorSpeed) => IsMonitoring = true;
    public void Stop() => IsMonitoring = false;

    public void Shake()
    {
        if (IsMonitoring)
            ShakeDetected?.Invoke(this, EventArgs.Empty);
    }
}
