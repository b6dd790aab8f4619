namespace Bravilio.Mvvm.Configuration
{
    /// <summary>
    /// The kinds of value a configuration setting carries, as the configuration XML names them.
    /// </summary>
    public enum ConfigSettingsValueType
    {
      defaultValue,
      value,
      bitCommand,
      bitValue,
      commandChar,
      bitRange,
      bitRangeValue,
      mnemonic,
    }
}
