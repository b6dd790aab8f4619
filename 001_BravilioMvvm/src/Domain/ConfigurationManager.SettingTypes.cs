/*
 * Nested helper types and shared static state for the ConfigurationManager window. Setting and
 * CurrentControlSetting hold address/value lists per option. The comparers decide when two
 * settings match: SettingComparer checks AddrNValues with AddressValueComparer and
 * AdditionalValues with SettingValueComparer. AddressValueComparer has special rules for command
 * characters, bit ranges and address "2d". The static controls and fields are created once at type
 * initialization and shared by every ConfigurationManager instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Permissions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using Bravilio.Mvvm.Configuration;
using Bravilio.Mvvm.ViewModel;

namespace Bravilio.Mvvm.Domain
{
    /// <summary>
    /// Represent an operations for the config menu
    /// </summary>
    public partial class ConfigurationManager : Window
    {
        /// <summary>
        /// Inside ConfigurationManager, the name Setting resolves to this nested class rather than
        /// the public Domain.Setting of the same shape.
        /// </summary>
        class Setting
        {
            public string OptionID;
            public string ItemID;
            public List<SettingAddrNValues> AddrNValues;
            public List<SettingValue> AdditionalValues;

            public Setting(string optionID, string itemID, List<SettingAddrNValues> addrNValues, List<SettingValue> additionalValues) {
                this.OptionID = optionID;
                this.ItemID = itemID;
                this.AddrNValues = addrNValues;
                this.AdditionalValues = additionalValues;
            }
        }

        class CurrentControlSetting
        {
            public string ControlID;
            public List<SettingAddrNValues> Stngs;
            public CurrentControlSetting(string controlID, List<SettingAddrNValues> stngs) {
                ControlID = controlID;
                Stngs = stngs;
            }
        }

        /// <summary>
        /// Pairs a control with an integer default value.
        /// </summary>
        class DefaultControls
        {
            public Control Item;
            public int DefaultValue;

            public DefaultControls(Control item, int defaultValue)
            {
                this.Item = item;
                this.DefaultValue = defaultValue;
            }
        }

        /// <summary>
        /// Equality here is one-sided. x equals y when every x address entry has a match in y, and,
        /// if both sides have non-empty AdditionalValues, every x additional value is found in y.
        /// Extra entries in y are ignored, and so are AdditionalValues when only one side has any.
        /// </summary>
        class SettingComparer : IEqualityComparer<Setting>
        {
            public bool Equals(Setting x, Setting y)
            {
                if (ReferenceEquals(x, y)) return true;
                if (x == null || y == null) return false;

                bool rt = x.AddrNValues.Except(y.AddrNValues, new AddressValueComparer()).Any();
                if (!rt)
                {
                    if (x.AdditionalValues != null && x.AdditionalValues.Count > 0 &&
                        y.AdditionalValues != null && y.AdditionalValues.Count > 0)
                    {
                        rt = x.AdditionalValues.Except(y.AdditionalValues, new SettingValueComparer()).Any();
                        if (!rt)
                            return true;
                    }
                    else
                        return true;
                }

                return false;
            }

            /// <summary>
            /// XOR of the address hashes, so entry order does not matter. Two entries with the same
            /// address cancel each other out, e.g. two "2d" entries contribute 0.
            /// </summary>
            public int GetHashCode(Setting setting)
            {
                if (setting == null) return 0;

                int hcode = 0;
                foreach (SettingAddrNValues cmd in setting.AddrNValues)
                {
                    hcode ^= (cmd.Address == null) ? 0 : cmd.Address.GetHashCode();
                }
                return hcode;
            }
        }

        /// <summary>
        /// Name and Value must both match exactly, compared as ordinal, case-sensitive strings.
        /// GetHashCode assumes Name is non-null.
        /// </summary>
        class SettingValueComparer : IEqualityComparer<SettingValue>
        {
            public bool Equals(SettingValue x, SettingValue y)
            {
                if (ReferenceEquals(x, y)) return true;
                if (x == null || y == null) return false;

                return x.Name == y.Name && x.Value == y.Value;
            }

            public int GetHashCode(SettingValue stngVal)
            {
                if (stngVal == null) return 0;

                int hName = stngVal.Value == null ? 0 : stngVal.Value.GetHashCode();
                int hCharCode = stngVal.Name.GetHashCode();

                return hName ^ hCharCode;
            }
        }

        /// <summary>
        /// Compares Value only and ignores Name. The constant hash of 1 puts every non-null value
        /// in one bucket, so Except ends up calling Equals against each candidate.
        /// </summary>
        class SettingMultiValueORComparer : IEqualityComparer<SettingValue>
        {
            public bool Equals(SettingValue x, SettingValue y)
            {
                if (ReferenceEquals(x, y)) return true;
                if (x == null || y == null) return false;
                return x.Value == y.Value;
            }

            public int GetHashCode(SettingValue stngVal)
            {
                if (stngVal == null) return 0;
                return 1;
            }
        }

        internal class AddressValueComparer : IEqualityComparer<SettingAddrNValues>
        {
            private enum CompareReturnType { RETURNFALSE, RETURNTRUE, NOMATCHFOUND };
            /// <summary>
            /// Makes two passes over x.Values. In the first, each x bitValue requires every y
            /// bitValue to parse to the same hex number, so "0A" equals "a". In the second,
            /// commandChar "Q" requires every y value to be "0", and "O" requires every y value to
            /// be "1". found is true when x has either kind of entry; NOMATCHFOUND lets Equals fall
            /// through to its other rules. A non-hex bitValue throws FormatException.
            /// </summary>
            private CompareReturnType CompareCommandCharSetting(SettingAddrNValues x, SettingAddrNValues y)
            {
                bool found = false;
                foreach (SettingValue val in x.Values)
                {
                    if (val.Name.CompareTo(ConfigSettingsValueType.bitValue.ToString()) == 0)
                    {
                        foreach (SettingValue i in y.Values)
                        {
                            if (i.Name.CompareTo(ConfigSettingsValueType.bitValue.ToString()) == 0)
                            {
                                int v1 = int.Parse(val.Value, System.Globalization.NumberStyles.HexNumber);
                                int v2 = int.Parse(i.Value, System.Globalization.NumberStyles.HexNumber);
                                if (v1 != v2)
                                    return CompareReturnType.RETURNFALSE;
                            }
                        }
                        found = true;
                    }

                }

                foreach (SettingValue val in x.Values)
                {
                    if (val.Name.CompareTo(ConfigSettingsValueType.commandChar.ToString()) == 0)
                    {
                        foreach (SettingValue i in y.Values)
                        {
                            if (i.Name.CompareTo(ConfigSettingsValueType.value.ToString()) == 0)
                            {
                                if ((val.Value == "Q" && i.Value != "0") ||
                                    (val.Value == "O" && i.Value != "1"))
                                    return CompareReturnType.RETURNFALSE;
                            }
                        }
                        found = true;
                    }

                }
                if (!found)
                    return CompareReturnType.NOMATCHFOUND;

                return CompareReturnType.RETURNTRUE;
            }

            private bool isCommandCharExists(List<SettingValue> settings)
            {
                foreach (SettingValue s in settings)
                {
                    if (s.Name.CompareTo(ConfigSettingsValueType.commandChar.ToString()) == 0)
                        return true;

                }
                return false;
            }
            /// <summary>
            /// Rules run in order: the command-character check, then bit ranges, then plain value
            /// matching, then the special case for address "2d".
            /// </summary>
            public bool Equals(SettingAddrNValues x, SettingAddrNValues y)
            {
                if (ReferenceEquals(x, y)) return true;
                if (x == null || y == null) return false;

                if (isCommandCharExists(x.Values))
                {
                    CompareReturnType ret = CompareCommandCharSetting(x, y);
                    if (ret != CompareReturnType.NOMATCHFOUND)
                        return ret != 0;
                }

                // For bit ranges, each x value entry is compared case-insensitively with each y
                // value entry through ParseConfigBitRangeValue of its StringToBinary form. An
                // empty value on either side means no match. If either side has no entry named
                // value, nothing is compared and the result is true.
                if (x.ValueType.CompareTo(Configuration.ConfigSettingsValueType.bitRange.ToString()) == 0)
                {
                    foreach (SettingValue v1 in x.Values)
                    {
                        foreach (SettingValue v2 in y.Values)
                        {
                            if (v1.Name.CompareTo(Configuration.ConfigSettingsValueType.value.ToString()) == 0)
                            {
                                if (v2.Name.CompareTo(Configuration.ConfigSettingsValueType.value.ToString()) == 0)
                                {
                                    if (string.IsNullOrEmpty(v1.Value) || string.IsNullOrEmpty(v2.Value))
                                        return false;

                                    int i1 = int.Parse(v1.Value, System.Globalization.NumberStyles.HexNumber);
                                    int i2 = int.Parse(v2.Value, System.Globalization.NumberStyles.HexNumber);
                                    string s1 = ParseConfigBitRangeValue(ConfigurationManager.StringToBinary(i1));
                                    string s2 = ParseConfigBitRangeValue(ConfigurationManager.StringToBinary(i2));
                                    if (string.Compare(s1, s2, true) != 0)
                                        return false;
                                }
                            }
                        }
                    }
                    return true;
                }

                // Plain rule: true when every x value (Name and Value) appears in y; y may hold
                // extra values.
                bool rt = x.Values.Except(y.Values, new SettingValueComparer()).Any();
                if (!rt)
                    return true;
                else if (string.Compare(x.Address, "2d", true) == 0)
                {
                    List<SettingValue> xContainsList = new List<SettingValue>();
                    List<SettingValue> yContainsList = new List<SettingValue>();

                    if (x.Values.Count > 1)
                        xContainsList = x.Values.Where(value => value.Name == "matchValue").ToList();
                    else
                        xContainsList = x.Values.Where(value => value.Name == "value").ToList();

                    if (y.Values.Count > 1)
                        yContainsList = y.Values.Where(value => value.Name == "matchValue").ToList();
                    else
                        yContainsList = y.Values.Where(value => value.Name == "value").ToList();

                    if (xContainsList.Count > 0 && yContainsList.Count > 0)
                    {
                        rt = yContainsList.Except(xContainsList, new SettingMultiValueORComparer()).Any();
                        if (!rt)
                            return true;
                    }
                    
                }

                return false;
            }

            /// <summary>
            /// Takes the last three characters, so the input must be at least three characters
            /// long; a shorter string makes Substring throw ArgumentOutOfRangeException.
            /// </summary>
            public string ParseConfigBitRangeValue(string value)
            {
                return BinaryToString(value.Substring((value.Length - 3), 3));
                
            }

            /// <summary>
            /// Hashes by Address only, so Except normally compares Equals only between entries
            /// whose Address strings are the same.
            /// </summary>
            public int GetHashCode(SettingAddrNValues stngVal)
            {
                if (stngVal == null) return 0;
                if (stngVal.Address != null)
                    return stngVal.Address.GetHashCode();

                return 0;
            }
        }

        public class ConfigListItem
        {
            public string ConfigOptionID { get; set; }
            public string DisplayString { get; set; }
            public Control DisplayControl { get; set; }
            public bool IsSelected { get; set; }
            /// <summary>
            /// A ListBox without an item template shows ToString, so these items display as
            /// DisplayString.
            /// </summary>
            public override string ToString()
            {
                return DisplayString;
            }
            public string _fontWeight = "Normal";
            public string PSFontWeight
            {
                get
                {
                    return this._fontWeight;
                }
                set
                {
                    if (value != this._fontWeight)
                        this._fontWeight = value;
                }
            }
            public bool _PSIsEnabled = true;
            public bool PSIsEnabled
            {
                get
                {
                    return this._PSIsEnabled;
                }
                set
                {
                    if (value != this._PSIsEnabled)
                        this._PSIsEnabled = value;
                }
            }
        }

        /// <summary>
        /// Static fields are shared by every ConfigurationManager window. Within this file,
        /// initializers run in textual order.
        /// </summary>
        private static object locket = new object();
        private static TreeView CurrentView = new TreeView();
        private static StackPanel ConfigurationOptions = new StackPanel();
        private static ScrollViewer ConfigurationOptionsView = new ScrollViewer();
        private static ScrollViewer PrefixAndSuffixView = new ScrollViewer();
        private static Expander SymbolsGroupBox_Config = new Expander();
        private static Expander freeTextExpander_Config = new Expander();
        private static Expander KeyboardCharExpander_Config = new Expander();
        private static Expander UncommonSymGroupBox_Config = new Expander();
        private static Button moveDownButton_Config = new Button();
        private static Button moveUpButton_Config = new Button();
        private static Button ConfigGetStngsFromReader = new Button();
        private static Button ConfigResetDefaults = new Button();
        private static Button ConfigSendStngsToReader = new Button();
        private static Button ConfigSendStngsToBarcodeGen = new Button();
        private static Button DeletePrefix_Config = new Button();
        private static Button DeleteSuffix_Config = new Button();
        private static Button ResetDefPrefix_Config = new Button();
        private static Button ResetDefSuffix_Config = new Button();
        private static TextBox AppStateLabel = new TextBox();
        private static TextBox freeTextBox_Config = new TextBox();
        private static Label ConfigStartGetStngsLabel = new Label();
        private static Label CurrentConfigStngLabel = new Label();
        private static Dictionary<string, string> _dicConfigPS = ConfigurationSettings.ConfigPS;
        private static string CR82xxConfigCMDResponse = string.Empty;
        private static IDialogService dlgService = null;
        /// <summary>
        /// Starts unsignaled; each Set releases one waiting thread, then the event resets by
        /// itself.
        /// </summary>
        private static AutoResetEvent autoEvent = new AutoResetEvent(false);
        private static TabControl currentViewSelectedItem = new TabControl();
        private static TabItem configOutputTextFormat = new TabItem();
        private static ListBox configLstOutputTextFormat = new ListBox();
        private static StackPanel configOutputTab = new StackPanel();
        /// <summary>
        /// configOutputTab is declared above, so it is already created when this array is built;
        /// the array's single slot refers to that same panel.
        /// </summary>
        private static StackPanel[] selectedItems = new StackPanel[1] { configOutputTab };
        private static string currentViewStatus = string.Empty;

        private delegate void FailedDeviceOperation(object[] param);
    }
}
