namespace Bravilio.Mvvm.Domain
{
    /// <summary>
    /// An entry of the prefix and suffix list: the bold rows Prefix, Decode Data and Suffix, and the
    /// characters added before or after the data.
    /// </summary>
    public class ConfigPSListItem : ConfigurationManager.ConfigListItem
    {
        /// <summary>
        /// True for a prefix character, false for a suffix character.
        /// </summary>
        public bool IsPrefix { get; set; }

        /// <summary>
        /// True for a row that resets or deletes the list rather than holding a character.
        /// </summary>
        public bool IsResetOrDel { get; set; }

        /// <summary>
        /// The character as its command sends it: "/" and its two hex digits, or the escaped text.
        /// </summary>
        public string FormatHexValue { get; set; }
    }
}
