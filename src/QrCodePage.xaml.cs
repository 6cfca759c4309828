/*
 * Scans QR codes with the camera and, when the decoded text matches a known point id, opens the
 * description page for that id; otherwise it shows a warning and scans again. The torch buttons
 * switch the camera light on and off, and the help button opens a popup.
 */
using PeldeLio.Popups;
using PeldeLio.Translation;
using PeldeLio.Views;
using BarcodeScanner.Mobile;
using CommunityToolkit.Maui.Views;

namespace PeldeLio;

public partial class QrCodePage : ContentPage
{
    /// <summary>
    /// Accepted scan values; a matching value is passed unchanged to DescriptionPageVedenti.
    /// </summary>
    string[] pointIds = { "1", "2", "3", "4", "5" };
    public QrCodePage()
    {
        // Limits detection to QR codes, set before InitializeComponent creates the camera view.
        Methods.SetSupportBarcodeFormat(BarcodeFormats.QRCode);
        InitializeComponent();
    }
    protected override void OnAppearing()
    {
        Camera.IsScanning = true;
    }

    protected override void OnDisappearing()
    {
        // Whenever the page is hidden, it removes itself from the navigation stack, so going back
        // does not return to it.
        Navigation.RemovePage(this);
    }
    private void Camera_OnDetected(object sender, OnDetectedEventArg e)
    {
        var barcodeResults = e.BarcodeResults;
        string result = string.Empty;
        // Only the last result's DisplayValue is kept; a null value becomes empty, which matches
        // no id.
        for (int i = 0; i < barcodeResults.Count; i++)
        {
            result = barcodeResults[i].DisplayValue ?? "";
        }
        // Navigation and the alert are run through the page's Dispatcher.
        Dispatcher.Dispatch(async () =>
        {
            if (pointIds.Contains(result))
            {
                await Navigation.PushAsync(new DescriptionPageVedenti(result));
            }
            else
            {
                await DisplayAlert(LocalizationResourceManager.Instance["Warning"].ToString(), LocalizationResourceManager.Instance["!QR"].ToString(), "OK");
                // Scanning resumes only after the alert is dismissed.
                Camera.IsScanning = true;
            }

        });
    }
    private void TorchButton_Clicked(object sender, EventArgs e)
    {
        Camera.TorchOn = true;
    }

    private void TorchButtonOff_Clicked(object sender, EventArgs e)
    {
        Camera.TorchOn = false;
    }

    private void HelpQrButton_Clicked(object sender, EventArgs e)
    {
        ShowQrPopup();
    }
    private void ShowQrPopup()
    {
        this.ShowPopup(new HelpQrPopup());
    }
}
