// Stand-in for the Plugin.NFC package, which NuGet does not serve here. The NFC reader is a device:
// the phone stand-in (stubs/PhoneHost) presents tags to it and switches it off and on.
namespace Plugin.NFC;

public static class CrossNFC
{
    public static bool Legacy { get; set; }
    public static bool IsSupported => true;
    public static NfcReader Current { get; set; } = new();
}

public class NfcReader
{
    public bool IsListening { get; private set; }
    public bool IsAvailable => true;
    public bool IsEnabled { get; private set; } = true;

    public event Action<ITagInfo?>? OnMessageReceived;
    public event Action<bool>? OnNfcStatusChanged;
    public event Action<bool>? OnTagListeningStatusChanged;
    public event EventHandler? OniOSReadingSessionCancelled { add { } remove { } }

    public void StartListening()
    {
        IsListening = true;
        OnTagListeningStatusChanged?.Invoke(true);
    }

    /// <summary>The phone switches NFC off or on in its settings.</summary>
    public void Switch(bool enabled)
    {
        IsEnabled = enabled;
        OnNfcStatusChanged?.Invoke(enabled);
    }

    /// <summary>A tag held to the phone; null is a tag that could not be read.</summary>
    public void Present(ITagInfo? tag)
    {
        if (IsListening && IsEnabled)
            OnMessageReceived?.Invoke(tag);
    }
}

public interface ITagInfo
{
    byte[] Identifier { get; }
    bool IsSupported { get; }
    bool IsEmpty { get; }
    NFCNdefRecord[] Records { get; }
}

public class TagInfo : ITagInfo
{
    public byte[] Identifier { get; init; } = [];
    public bool IsSupported { get; init; } = true;
    public bool IsEmpty => Records.Length == 0;
    public NFCNdefRecord[] Records { get; init; } = [];
}

public class NFCNdefRecord
{
    public string Message { get; init; } = "";
}

public static class NFCUtils
{
    public static string ByteArrayToHexString(byte[] bytes, string separator) =>
        string.Join(separator, bytes.Select(b => b.ToString("X2")));
}
