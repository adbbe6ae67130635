/*
 * Exposes the chosen app language as an index into a list of supported cultures, stored as a
 * culture name in the persisted application Properties under "Language". Reading maps the stored
 * name back to a list index. Writing stores the picked culture's name, saves the properties in the
 * background, and shows an info message on every valid set after the first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace EvdaRen.ViewModels
{
    class LanguageViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The first valid set is treated as the initial binding, so it shows no language-change
        /// message.
        /// </summary>
        bool isFirstSet = true;
        public List<CultureInfo> Languages { get; } = new List<CultureInfo>()
        {
            CultureInfo.GetCultureInfo("fr")
        };

        public int SelectedLang
        {
            // Gives -1 when the stored name matches no culture in Languages.
            get => Languages.IndexOf(new CultureInfo(Application.Current.Properties["Language"] as string));
            set
            {
                // Negative values, such as -1 for no selection, store nothing.
                if (value >= 0)
                {
                    CultureInfo culture = Languages[value];
                    Application.Current.Properties["Language"] = culture.Name;
                    Task.Run(async () => await Application.Current.SavePropertiesAsync());
                    if (!isFirstSet)
                    {
                        EvdaRen.Handlers.MessageHandler.DisplayInfo(Resources.AppResources.langChangeLabel, Resources.AppResources.langChangeInfo);
                    }
                    isFirstSet = false;
                }

                // An empty property name tells bindings that every property may have changed.
                OnPropertyChanged("");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
