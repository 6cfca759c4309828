/*
 * Code-behind for a page whose content comes entirely from its XAML.
 */
namespace PeldeLio.Views;

public partial class SelravanPage : ContentPage
{
    public SelravanPage()
    {
        InitializeComponent();
    }
}
