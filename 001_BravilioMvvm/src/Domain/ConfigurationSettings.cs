using System.Collections.Generic;
using System.Linq;
using Bravilio.Mvvm.ViewModel;
using ResourceLibrary.LocalResources;

namespace Bravilio.Mvvm.Domain
{
    /// <summary>
    /// The texts of a configuration item that its locale file gives.
    /// </summary>
    public enum ConfigSettingsLocale
    {
        Text,
        ToolTip,
        DefaultText,
        OutputText,
        OutputTextChecked,
        OutputTextUnchecked
    }

    /// <summary>
    /// Whether prefixes, suffixes or both are meant.
    /// </summary>
    public enum ConfigPSState
    {
        Prefix,
        Suffix,
        Both
    }

    /// <summary>
    /// Which settings a configuration query asks the reader for.
    /// </summary>
    public enum ConfigReaderStngQuery
    {
        None,
        Current,
        Default,
        Prefix,
        Suffix,
        DefPrefix,
        DefSuffix,
        Additional
    }

    /// <summary>
    /// Which default prefix and suffix the reader supports.
    /// </summary>
    [System.Flags]
    public enum ConfigReaderDefPSStatus
    {
        DefPrefixSupported = 1,
        DefSuffixSupported = 2
    }

    /// <summary>
    /// How reading the reader's settings ended. Only a failure is told.
    /// </summary>
    public enum ConfigGetSettingsState
    {
        Failed
    }

    /// <summary>
    /// The settings read besides the configuration tree.
    /// </summary>
    public enum AdditionalSettings
    {
        KeyboardProfile
    }

    /// <summary>
    /// The prefix and suffix characters, and the bold rows of the prefix and suffix list.
    /// </summary>
    public static class ConfigurationSettings
    {
        /// <summary>
        /// The prefix and suffix characters by name ("&lt;CR&gt;"), with the two hex digits each is
        /// sent as: the configuration view model's table.
        /// </summary>
        public static Dictionary<string, string> ConfigPS { get; } = ConfigurationViewModel.GetConfigPSDictionaryItems()
            .ToDictionary(entry => entry.Key.DicKeyString, entry => entry.Value);

        /// <summary>
        /// The bold rows Prefix, Decode Data and Suffix.
        /// </summary>
        public static string[] ConfigPSDefaults { get; } =
        {
            MainWindowRes.ConfigOutputTextTabPrefix,
            MainWindowRes.ConfigOutputTextTabDecodeData,
            MainWindowRes.ConfigOutputTextTabSuffix
        };
    }
}
