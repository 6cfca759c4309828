/*
 * Code-behind popup whose content comes entirely from its XAML.
 */
using CommunityToolkit.Maui.Views;

namespace PeldeLio.Popups;

public partial class HelpMapsPopup : Popup
{
    public HelpMapsPopup()
    {
        InitializeComponent();
    }
}
