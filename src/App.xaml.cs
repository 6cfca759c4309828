/*
 * Starts the app with one window whose navigation stack opens on MainPage.
 */
namespace PeldeLio;

public partial class App : Application
{
    public App()
    {
        InitializeComponent();
    }

    protected override Window CreateWindow(IActivationState? activationState)
    {
        return new Window(new NavigationPage(new MainPage()));
    }
}
