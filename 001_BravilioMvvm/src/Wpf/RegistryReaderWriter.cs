/*
 * Reads every value under the current user's registry key at Resources.BaseRegistryPath into a
 * string collection, converting each with ToString.
 */
using Microsoft.Win32;
using ResourceLibrary.Brand.Properties;

namespace Bravilio.Mvvm.Wpf
{
    /// <summary>
    /// The registry reader writer.
    /// </summary>
    public class RegistryReaderWriter
    {
        /// <summary>
        /// The load.
        /// </summary>
        internal void Load()
        {
            // Load replaces the collection first, so repeated calls never accumulate duplicates
            // and a missing key leaves it empty.
            _items = new System.Collections.ObjectModel.Collection<string>();

            // OpenSubKey opens read-only and returns null when the key does not exist.
            RegistryKey reg = Registry.CurrentUser.OpenSubKey(Resources.BaseRegistryPath);
            if (reg is not null)
            {
                foreach (string keyName in reg.GetValueNames())
                {
                    _items.Add(reg.GetValue(keyName).ToString());
                }
                reg.Close();
            }
        }

        private System.Collections.ObjectModel.Collection<string> _items;
    }
}
