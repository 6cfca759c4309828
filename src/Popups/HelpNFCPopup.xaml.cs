/*
 * Code-behind for a Community Toolkit popup whose constructor just loads its XAML-defined layout.
 */
using CommunityToolkit.Maui.Views;

namespace PeldeLio.Popups;

public partial class HelpNFCPopup : Popup
{
	public HelpNFCPopup()
	{
		InitializeComponent();
	}
}
