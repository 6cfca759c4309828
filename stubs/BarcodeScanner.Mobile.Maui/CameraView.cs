// Stand-in for the BarcodeScanner.Mobile.Maui package, which NuGet does not serve here. The camera
// is a device: the phone stand-in (stubs/PhoneHost) shows it a code and answers the permission.
namespace BarcodeScanner.Mobile;

public enum BarcodeFormats { QRCode }

public static class Methods
{
    public static BarcodeFormats SupportedFormat { get; private set; }
    public static bool CameraPermissionRefused { get; set; }

    public static void SetSupportBarcodeFormat(BarcodeFormats format) => SupportedFormat = format;

    public static Task<bool> AskForRequiredPermission() => Task.FromResult(!CameraPermissionRefused);
}

public class BarcodeResult
{
    public string? DisplayValue { get; init; }
}

public class OnDetectedEventArg : EventArgs
{
    public List<BarcodeResult> BarcodeResults { get; init; } = [];
}

public class CameraView : View
{
    public bool IsScanning { get; set; }
    public bool TorchOn { get; set; }
    public bool VibrationOnDetected { get; set; }
    public int ScanInterval { get; set; }

    public event EventHandler<OnDetectedEventArg>? OnDetected;

    /// <summary>A code in front of the camera: seen only while scanning, and a detection stops it.</summary>
    public void Show(string code)
    {
        if (!IsScanning)
            return;
        IsScanning = false;
        if (VibrationOnDetected)
            Vibration.Default.Vibrate();
        OnDetected?.Invoke(this, new OnDetectedEventArg { BarcodeResults = [new BarcodeResult { DisplayValue = code }] });
    }
}
