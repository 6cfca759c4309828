// Stand-in for the CommunityToolkit.Maui package, which NuGet does not serve here: a popup that the
// page's handler (the phone stand-in, stubs/PhoneHost) shows, and a status bar colour it ignores.
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views")]

namespace CommunityToolkit.Maui.Views
{
    [ContentProperty(nameof(Content))]
    public class Popup : Element
    {
        public Color? Color { get; set; }
        public Size Size { get; set; }
        public View? Content { get; set; }
    }

    public static class PopupExtensions
    {
        public static void ShowPopup(this Page page, Popup popup)
        {
            popup.Parent = page;
            page.Handler?.Invoke(nameof(ShowPopup), popup);
        }
    }
}

namespace CommunityToolkit.Maui.Behaviors
{
    public class StatusBarBehavior : Behavior<Page>
    {
        public Color? StatusBarColor { get; set; }
    }
}
