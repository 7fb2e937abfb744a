/*
 * Holds the program's current language in memory and announces each change through
 * LanguageChanged, so listeners such as the tray menu can rebuild their texts. It also looks up
 * resource strings for that language. The sign-in token lives instead in the current user's
 * registry under a fixed key; CloudService writes it after a sign-in and reads it back for each
 * upload.
 */
using System;
using System.Globalization;
using Microsoft.Win32;
using WelneVia.Properties;

namespace BrilaVoBridge
{
    /// <summary>
    /// The program's language and the stored sign-in token.
    /// </summary>
    public static class SettingsHelper
    {
        private const string RegistryPath = @"Software\BrilaVoBridge";

        private static string _language = "en";

        public static event EventHandler LanguageChanged;

        public static string Language
        {
            get
            {
                return _language;
            }
            set
            {
                // Only a real change is announced, so the listeners do not save the same value again.
                if (_language == value)
                {
                    return;
                }

                _language = value;
                var handler = LanguageChanged;
                if (handler != null)
                {
                    handler(null, EventArgs.Empty);
                }
            }
        }

        public static string Localized(string key)
        {
            // A new CultureInfo is built on every call; a key missing from the resources gives
            // null.
            return Resources.ResourceManager.GetString(key, new CultureInfo(Language));
        }

        public static string GetAuthToken()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(RegistryPath))
            {
                // With no key yet, such as before the first sign-in, this returns null rather than
                // throwing.
                return key == null ? null : key.GetValue("AuthToken") as string;
            }
        }

        public static void SetAuthToken(string token)
        {
            // CreateSubKey opens the key, or creates it when it is missing, so the first sign-in
            // can store the token.
            using (var key = Registry.CurrentUser.CreateSubKey(RegistryPath))
            {
                key.SetValue("AuthToken", token);
            }
        }
    }
}
