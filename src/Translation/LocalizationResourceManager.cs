using System.ComponentModel;
using System.Globalization;

namespace PeldeLio.Translation;

/// <summary>
/// Reads AppResources in the culture set; TranslateExtension binds "[key]" on Instance, so a new
/// culture makes every translated text read again.
/// </summary>
public class LocalizationResourceManager : INotifyPropertyChanged
{
    LocalizationResourceManager()
    {
        AppResources.Culture = new CultureInfo(SettingsPage.SelectedLanguage.Culture);
    }

    public static LocalizationResourceManager Instance { get; } = new();

    public object this[string key] => AppResources.ResourceManager.GetString(key, AppResources.Culture)!;

    public event PropertyChangedEventHandler? PropertyChanged;

    public void SetCulture(CultureInfo culture)
    {
        AppResources.Culture = culture;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
    }
}
