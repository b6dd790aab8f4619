/*
 * Chooses the UI language from a per-user registry value and applies it to the current thread and
 * as the default for all threads. SetCurrentLanguage reads the UICulture value through
 * GetRegistryValue, which stores the default language name when the key exists but the value is
 * missing; SetRegistryValue creates the key if needed. The method returns the first two characters
 * of the chosen language descriptor.
 */
namespace CortexTools3
{
    using System;
    using System.Globalization;
    using System.Threading;
    using Microsoft.Win32;

    /// <summary>
    /// Setup/Snag data Utility interface that provides registry Get and Set.
    /// </summary>
    internal static class Utility
    {
        private static readonly string locationLanguage = ResourceLibrary.Brand.Properties.Resources.BaseRegistryPath;

        public static string SetCurrentLanguage()
        {
            var language = ResourceLibrary.Brand.Properties.Resources.DefaultLanguageDescriptor;
            // A null result means the key is missing or unreadable; the default name then sets the
            // culture, while language keeps the default descriptor.
            var languageReg = GetRegistryValue("UICulture");
            var settingsLanguage = string.Empty;

            if (languageReg == null)
            {
                languageReg = ResourceLibrary.Brand.Properties.Resources.DefaultLanguageName;
            }
            else
            {
                language = languageReg.ToUpper();
            }

            // Descriptors of two characters or fewer leave settingsLanguage empty; 'fr-FR' from
            // the registry becomes 'FR-FR' and returns 'FR'.
            if (language.Length > 2)
            {
                settingsLanguage = language.Substring(0, 2);
            }

            // The culture is built from the registry string in its original case, not from the
            // upper-cased copy.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(languageReg);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(languageReg);

            // Setting Current Language for All threads
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo(languageReg);
            CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo(languageReg);
            return settingsLanguage;
        }

        /// <summary>
        /// Get registry value.
        /// </summary>
        /// <param name="keyname">The key name.</param>
        /// <returns>Key value.</returns>
        private static string GetRegistryValue(string keyname)
        {
            RegistryKey? registryKey;

            try
            {
                registryKey = Registry.CurrentUser.OpenSubKey(locationLanguage);
                if (registryKey == null)
                {
                    return null;
                }

                var keyvalue = registryKey.GetValue(keyname);

                if (keyvalue != null)
                {
                    return keyvalue.ToString();
                }

                // Only UICulture is backfilled: the default name is stored so later reads find it,
                // and is returned directly.
                if (keyname == "UICulture")
                {
                    SetRegistryValue("UICulture", ResourceLibrary.Brand.Properties.Resources.DefaultLanguageName, RegistryValueKind.String);
                    return ResourceLibrary.Brand.Properties.Resources.DefaultLanguageName;
                }

                return null;
            }
            catch (Exception)
            {
                // Any registry access error is treated the same as a missing value.
                return null;
            }
        }

        /// <summary>
        /// Set registry value with kind.
        /// </summary>
        /// <param name="keyname">The key name.</param>
        /// <param name="value">The value.</param>
        /// <param name="kind">The kind.</param>
        /// <returns>True if it works.</returns>
        private static bool SetRegistryValue(string keyname, object value, RegistryValueKind kind)
        {
            try
            {
                // CreateSubKey opens the key for writing, creating it first if absent; any failure
                // returns false without rethrowing.
                RegistryKey? registryKey = Registry.CurrentUser.CreateSubKey(locationLanguage);
                registryKey.SetValue(keyname, value, kind);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
