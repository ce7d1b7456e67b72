using System;
using System.Windows;

namespace NotificationsView.Utilities
{
    /// <summary>
    /// Applies the high contrast theme dictionary when Windows runs in high contrast
    /// </summary>
    public class HighContrastThemeAgent
    {
        private static HighContrastThemeAgent _instance;
        private static Uri _highContrastDictionaryUri;
        private ResourceDictionary _appliedDictionary;

        private HighContrastThemeAgent()
        {
        }

        /// <summary>
        /// Sets the location of the high contrast theme dictionary
        /// </summary>
        /// <param name="dictionaryUri">the pack URI of the dictionary</param>
        public static void SetHighContrastDictionary(Uri dictionaryUri)
        {
            _highContrastDictionaryUri = dictionaryUri;
        }

        /// <summary>
        /// Gets the single instance of the agent
        /// </summary>
        public static HighContrastThemeAgent GetInstance()
        {
            return _instance ?? (_instance = new HighContrastThemeAgent());
        }

        /// <summary>
        /// Merges the high contrast dictionary into the application's resources while high contrast is on
        /// </summary>
        /// <param name="isThemeChanged">yes the system theme changed, so a dictionary merged before is taken out first</param>
        public void ApplyHighContrastThemeIfNecessary(bool isThemeChanged)
        {
            try
            {
                var dictionaries = Application.Current.Resources.MergedDictionaries;
                if (isThemeChanged && _appliedDictionary != null)
                {
                    dictionaries.Remove(_appliedDictionary);
                    _appliedDictionary = null;
                }

                if (SystemParameters.HighContrast && _appliedDictionary == null && _highContrastDictionaryUri != null)
                {
                    _appliedDictionary = new ResourceDictionary { Source = _highContrastDictionaryUri };
                    dictionaries.Add(_appliedDictionary);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Unable to apply the high contrast theme");
            }
        }
    }
}
