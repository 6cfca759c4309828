/*
 * Lets the user choose an NFC mode and one of two UI languages. The switch state is saved under
 * the "toggle" preference, restored in the constructor, and picks which localized label text
 * shows. A chosen language goes into a static property and sets the localization culture from its
 * two-letter prefix.
 */
using PeldeLio.Translation;
using Microsoft.Maui.Controls.Internals;

using System;
using System.Collections.Generic;
using System.Globalization;

namespace PeldeLio
{
    public partial class SettingsPage : ContentPage
    {
        public List<Language> languages;

        /// <summary>
        /// Static, so the choice is shared across page instances; Italian until the picker fires.
        /// </summary>
        public static Language SelectedLanguage { get; set; } = new Language { Name="Italiano", Culture="it-IT" };

        public SettingsPage()
        {
            InitializeComponent();

            languages = new List<Language>() {
                new Language { Name = "Italiano", Culture = "it-IT" },
                new Language { Name = "English", Culture = "en-US" }
            };
            languagePicker.ItemsSource = languages;

            // With no saved key, the switch and label keep their initial state.
            if (Preferences.Default.ContainsKey("toggle"))
            {
                switchToggled.IsToggled = Preferences.Default.Get<bool>("toggle", true);

                if (switchToggled.IsToggled)
                    Label.Text = LocalizationResourceManager.Instance["NormalNFC"].ToString();
                else
                    Label.Text = LocalizationResourceManager.Instance["BlindNFC"].ToString();

            }
        }

        private void onToggled(object sender, ToggledEventArgs e)
        {
            Preferences.Default.Set("toggle", switchToggled.IsToggled);

            // Reads back the value just stored, so the fallback argument does not take effect.
            if (Preferences.Default.Get<bool>("toggle", switchToggled.IsToggled))
                Label.Text = LocalizationResourceManager.Instance["NormalNFC"].ToString();
            else
                Label.Text = LocalizationResourceManager.Instance["BlindNFC"].ToString();
        }


        private void LanguageChanged(object sender, EventArgs e)
        {
            if (languagePicker.SelectedItem is Language selectedLanguage)
            {
                SelectedLanguage = selectedLanguage;

                // For example "en-US" becomes "en", giving a neutral culture.
                string language = selectedLanguage.Culture.Substring(0, 2);
                LocalizationResourceManager.Instance.SetCulture(new CultureInfo(language));

            }

        }

    }
}
