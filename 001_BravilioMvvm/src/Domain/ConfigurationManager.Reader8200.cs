/*
 * Reads a code reader's configuration over its terminal connection, reflects it in the WPF
 * configuration controls, turns edited settings back into address and value pairs, and sends
 * command files line by line. LoadReaderConfigSettings8200 sends the configuration and
 * prefix/suffix queries. ConfigUpdate8200ReaderCurrentCtrls then records each control group's
 * current reader state, and ConfigUpdateUI8200 sets the controls. Both pass each control's
 * expected settings through ConfigFormat8200ReaderSetting, which substitutes values from the
 * device response (CR82xxConfigCMDResponse) or from _fileSettings8200, chosen by
 * IsCurrConfigFileStngs. Prefix and suffix text goes through ConfigParsePrefixSuffix8200,
 * ConvertBinaryPSToString8200 and ConfigParsePSEachString8200, all matched against the values of
 * _dicConfigPS, whose keys are the names the button handlers pass to AddConfigPSItem.
 */
using Bravilio.Mvvm.Configuration;
using Bravilio.Mvvm.ViewModel;
using ResourceLibrary.Brand;
using ResourceLibrary.LocalResources;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Ionic.Zip;

namespace Bravilio.Mvvm.Domain
{
    public partial class ConfigurationManager : Window
    {
        /// <summary>
        /// Only this class can set the flag; DownloadFile_8200crccs checks it before each line it
        /// sends, clears it, and stops the download when it is found set.
        /// </summary>
        public bool DevChangeOccurred { get; private set; }

        /// <summary>
        /// The setter ignores null, so assigning null through this property keeps the current list
        /// box rather than clearing the field.
        /// </summary>
        public ListBox CurrentConfiguredTextOutputFormat { get { return configLstOutputTextFormat; } set { if (value != null) { configLstOutputTextFormat = value; } } }

        public string PrefixString { get; set; }
        public string SuffixString { get; set; }

        /// <summary>
        /// Plain pass-through to the ShowConfigChangeMsgBox field, so reads and writes through the
        /// property and the field always agree.
        /// </summary>
        public bool ShowConfigChangeMsgBoxVisibleState { get => ShowConfigChangeMsgBox; set => ShowConfigChangeMsgBox = value; }

        /// <summary>
        /// Maps a _dicConfigPS key, such as "&lt;Tab-Keyboard&gt;" or "=", to its stored value, and
        /// returns an empty string rather than throwing when the key is unknown.
        /// </summary>
        public string ConfigPSIndex(string valueForKey)
        {
            string keyValue = string.Empty;

            if (_dicConfigPS.ContainsKey(valueForKey))
            {
                keyValue = _dicConfigPS[valueForKey];
            }

            return keyValue;
        }
        /// <summary>
        /// Each symbol and key button hands one fixed _dicConfigPS key to AddConfigPSItem and
        /// passes the resulting item to UpdateOutputFormatListBox; the handlers differ only in the
        /// key text.
        /// </summary>
        void EQButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("="));
        }
        void GTButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem(">"));
        }

        void questionButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("?"));
        }

        void atButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("@"));
        }

        void oSquareButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("["));
        }

        void bSlashButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("\\"));
        }

        void cSquareButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("]"));
        }

        void caretButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("^"));
        }

        void undButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("_"));
        }

        void aposButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("`"));
        }

        void oCurlyButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("{"));
        }

        void pipeButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("|"));
        }

        void cCurlyButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("}"));
        }

        void tildeButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("~"));
        }

        void UPArwButton_Config_Click(object sender, RoutedEventArgs e)
        {
            // The arrow, editing and function-key buttons pass bracketed names instead of a
            // character; ConfigPSIndex finds a value for a name only when it matches a
            // _dicConfigPS key exactly.
            UpdateOutputFormatListBox(AddConfigPSItem("<Up Arrow-Keyboard>"));
        }
        void LeftArwButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("<Left Arrow-Keyboard>"));
        }

        void RightArwButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("<Right Arrow-Keyboard>"));
        }

        void DownArwButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("<Down Arrow-Keyboard>"));
        }

        void TabKeyButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("<Tab-Keyboard>"));
        }

        void DeleteKeyButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("<Delete-Keyboard>"));
        }

        void EscKeyButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("<Esc-Keyboard>"));
        }

        void EnterKeyButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("<Enter-Keyboard>"));
        }

        void EndKeyButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("<End-Keyboard>"));
        }

        void BKSpaceKeyButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("<Backspace-Keyboard>"));
        }

        void InsertKeyButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("<Insert-Keyboard>"));
        }

        void PgUpKeyButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("<Page Up-Keyboard>"));
        }

        void PgDownKeyButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("<Page Down-Keyboard>"));
        }

        void HomeKeyButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("<Home-Keyboard>"));
        }

        /// <summary>
        /// Digit buttons pass the digit itself as the key, the same way the punctuation buttons do.
        /// </summary>
        void Num0KeyButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("0"));
        }

        void Num1KeyButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("1"));
        }

        void Num2KeyButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("2"));
        }

        void Num3KeyButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("3"));
        }

        void Num4KeyButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("4"));
        }

        void Num5KeyButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("5"));
        }

        void Num6KeyButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("6"));
        }

        void Num7KeyButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("7"));
        }

        void Num8KeyButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("8"));
        }

        void Num9KeyButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("9"));
        }

        void F1KeyButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("<F1-Keyboard>"));
        }

        void F2KeyButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("<F2-Keyboard>"));
        }

        void F3KeyButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("<F3-Keyboard>"));
        }

        void F4KeyButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("<F4-Keyboard>"));
        }

        void F5KeyButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("<F5-Keyboard>"));
        }

        void F6KeyButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("<F6-Keyboard>"));
        }

        void F7KeyButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("<F7-Keyboard>"));
        }

        void F8KeyButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("<F8-Keyboard>"));
        }

        void F9KeyButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("<F9-Keyboard>"));
        }

        void F10KeyButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("<F10-Keyboard>"));
        }

        void F11KeyButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("<F11-Keyboard>"));
        }

        void F12KeyButton_Config_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputFormatListBox(AddConfigPSItem("<F12-Keyboard>"));
        }
        /// <summary>
        /// Expects param[0] to be the dialog title string and param[1] the CodeDeviceException;
        /// other types fail the casts with InvalidCastException, and an array shorter than two
        /// throws IndexOutOfRangeException.
        /// </summary>
        void OnFailedDeviceOperation(object[] param)
        {
            string title = (string)param[0];
            CodeDevice.CodeDeviceException ex = (CodeDevice.CodeDeviceException)param[1];
            // The exception's Message and ErrorContent become the dialog body, with a single OK
            // button.
            WpfDialogService ws = new WpfDialogService(title, ex.Message, ex.ErrorContent, ButtonType.Ok);
            ws.Show();
        }

        /// <summary>
        /// Returns a newly created TabControl on every call, so the caller gets a distinct instance
        /// that starts with no items.
        /// </summary>
        TabControl GetCurrentViewSelectedItem()
        {
            return new TabControl();
        }

        /// <summary>
        /// The order matters: configuration mode is switched on before the queries and off after
        /// them, and only then are the controls rebuilt from the reader state and the prefix/suffix
        /// lists reloaded.
        /// </summary>
        internal void LoadReaderConfigSettings8200(CodeDevice device, List<RadioButton> configuredList)
        {
            // Keeps the caller's radio-button list for the rest of the class; the list is stored,
            // not copied.
            _configXMLFileCtrls = configuredList;
            device.SetConfigSettings(true);
            device.TerminalSendData("CFG");
            // LoadReaderPS8200 contains no await, so its whole body runs before the call returns
            // even though the Task is not awaited.
            LoadReaderPS8200(device);
            // Resets the query flag again here, so later device traffic is not taken as a prefix
            // or suffix reply.
            configStngQuery = ConfigReaderStngQuery.None;
            device.SetConfigSettings(false);

            // Records the reader's current state per control group first; ConfigUpdateUI8200 then
            // moves the visible controls to the same state.
            ConfigUpdate8200ReaderCurrentCtrls();
            ConfigUpdateUI8200();
            LoadPrefixAndSuffix(configPrefixList, configSuffixList, true, true, false);

            // Replaces currentViewSelectedItem, which GetModifiedMnemonicSettings later walks,
            // with the TabControl from GetCurrentViewSelectedItem.
            currentViewSelectedItem = GetCurrentViewSelectedItem();

            currentViewStatus = MainWindowRes.StausGetConfigSuccess;
        }
        /// <summary>
        /// Sets configStngQuery before each send, so code that reads the flag while a command is
        /// handled sees Prefix for "CDOPGPX" and Suffix for "CDOPGSX".
        /// </summary>
        async Task LoadReaderPS8200(CodeDevice device)
        {
            configStngQuery = ConfigReaderStngQuery.Prefix;
            device.TerminalSendData("CDOPGPX");
            configStngQuery = ConfigReaderStngQuery.Suffix;
            device.TerminalSendData("CDOPGSX");

            // Leaves the flag at None so nothing after the two queries is treated as prefix or
            // suffix data.
            configStngQuery = ConfigReaderStngQuery.None;
        }
        /// <summary>
        /// Builds _configReaderCurrentControls, one DefaultControls entry per control group,
        /// holding the control that matches the reader and a number: 1 or 0 for a check box, the
        /// parsed raw value for a slider, or 1 for the matched radio button or combo box item.
        /// </summary>
        void ConfigUpdate8200ReaderCurrentCtrls()
        {
            try
            {
                // Clears the map first, so groups that no longer match anything do not keep stale
                // entries from an earlier load.
                this._configReaderCurrentControls.Clear();
                foreach (string key in _configAllControls.Keys)
                {
                    // "CommNoChange" is skipped here; ConfigUpdateUI8200 handles that group by
                    // checking its first radio button.
                    if (!key.Equals("CommNoChange"))
                    {
                        foreach (Control editUiSession in _configAllControls[key])
                        {
                            // Each control's DataContext must be a List<Setting>; any other type
                            // makes the cast throw, and the outer catch ends the whole pass.
                            List<Setting> presentSettings = (List<Setting>)editUiSession.DataContext;
                            // The converted copy holds the values the reader reports for the same
                            // addresses, so comparing it with presentSettings shows whether this
                            // control describes the reader's current state.
                            List<Setting> convertedReaderSettings = this.ConfigFormat8200ReaderSetting(editUiSession, presentSettings);
                            if (editUiSession is CheckBox)
                            {
                                bool isChecked = IsConfigCheckBoxChecked(convertedReaderSettings, false, false);
                                if (!this._configReaderCurrentControls.ContainsKey(key))
                                    this._configReaderCurrentControls.Add(key, new DefaultControls(editUiSession, isChecked ? 1 : 0));
                                else
                                    this._configReaderCurrentControls[key] = new DefaultControls(editUiSession, isChecked ? 1 : 0);
                                // Only the first check box in a group is considered, because break
                                // leaves the group's loop.
                                break;
                            }
                            if (editUiSession is Slider)
                            {
                                string sliderConfigVal;

                                // An empty response yields "0", so the slider entry is recorded as
                                // 0 instead of reading a value.
                                if (!string.IsNullOrEmpty(CR82xxConfigCMDResponse))
                                    sliderConfigVal = CurrentDeviceSingleton.Single.RetrieveConfigStngs8200(CR82xxConfigCMDResponse, convertedReaderSettings[0].AddrNValues[0].Address);
                                else
                                    sliderConfigVal = "0";

                                int sliderConfigValue = 0;
                                // Decimal values use TryParse, which leaves 0 on bad text; hex
                                // values use int.Parse, which throws on bad text. For example, hex
                                // "1E" gives 30. No multiplier is applied here, unlike in
                                // ConfigUpdateUI8200.
                                if (!_configSliderDecNMultiplier[key].DecimalValue)
                                    int.TryParse(sliderConfigVal, out sliderConfigValue);
                                else
                                    sliderConfigValue = int.Parse(sliderConfigVal, System.Globalization.NumberStyles.HexNumber);

                                // Slider groups have no break, so every slider in the group is
                                // visited and the last one's value stays in the map.
                                if (!this._configReaderCurrentControls.ContainsKey(key))
                                {
                                    this._configReaderCurrentControls.Add(key, new DefaultControls(editUiSession, sliderConfigValue));
                                }
                                else
                                    this._configReaderCurrentControls[key] = new DefaultControls(editUiSession, sliderConfigValue);

                            }
                            else if (!presentSettings.Except(convertedReaderSettings, new SettingComparer()).Any())
                            {
                                // A radio button or combo box item matches when every setting it
                                // expects is found in the converted reader settings, judged by
                                // SettingComparer; the first match ends the group.
                                if (editUiSession is RadioButton)
                                {
                                    if (!this._configReaderCurrentControls.ContainsKey(key))
                                        this._configReaderCurrentControls.Add(key, new DefaultControls(editUiSession, 1));
                                    else
                                        this._configReaderCurrentControls[key] = new DefaultControls(editUiSession, 1);
                                    break;
                                }
                                if (editUiSession is ComboBoxItem)
                                {
                                    if (!this._configReaderCurrentControls.ContainsKey(key))
                                        this._configReaderCurrentControls.Add(key, new DefaultControls(editUiSession, 1));
                                    else
                                        this._configReaderCurrentControls[key] = new DefaultControls(editUiSession, 1);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception stops the remaining groups, so the map may be only partly filled
                // after the message box closes.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Wraps the text in double quotes, for example abc becomes "abc", the same quoting
        /// GetModifiedMnemonicSettings applies to the "LAINSAL" field.
        /// </summary>
        string Config8200PSFormat(string text)
        {
            return "\"" + text + "\"";
        }
        /// <summary>
        /// Returns a single Setting that copies the first entry of stngUI, its IDs and addresses,
        /// but replaces each "value" entry with the current reader or file value; any further
        /// Setting entries in stngUI are not read.
        /// </summary>
        List<Setting> ConfigFormat8200ReaderSetting(Control ctrl, List<Setting> stngUI)
        {
            List<Setting> format8200ReaderSettings = new List<Setting>();
            try
            {
                List<SettingAddrNValues> addrValuesSetting = new List<SettingAddrNValues>();
                List<SettingValue> valueSetting = new List<SettingValue>();
                // Each address entry becomes a new SettingAddrNValues with the same address and
                // value type and rebuilt value list, keeping the original order.
                foreach (SettingAddrNValues stng in stngUI[0].AddrNValues)
                {
                    List<SettingValue> SettingsValues = new List<SettingValue>();
                    foreach (SettingValue setting in stng.Values)
                    {
                        string value = setting.Value;
                        string settingKey = setting.Name;
                        // Only entries named "value" are replaced; every other entry keeps its own
                        // text from the UI setting.
                        if (setting.Name.CompareTo(ConfigSettingsValueType.value.ToString()) == 0)
                        {
                            // IsCurrConfigFileStngs chooses the source: the selected device's
                            // response text, or _fileSettings8200 by address, giving null when the
                            // file lacks that address.
                            if (!IsCurrConfigFileStngs)
                            {
                                value = _CodeDevice[SelectedIndex].RetrieveConfigStngs8200(CR82xxConfigCMDResponse, stng.Address);
                            }
                            else
                            {
                                value = _fileSettings8200.ContainsKey(stng.Address) ? _fileSettings8200[stng.Address] : null;
                            }

                            if (!string.IsNullOrEmpty(value))
                            {
                                // bitRange values are hex halved back to hex: "1E" is 30, halved
                                // to 15, written "F". Integer division drops an odd low bit, so
                                // "1F" also gives "F".
                                if (stng.ValueType.CompareTo(ConfigSettingsValueType.bitRange.ToString()) == 0)
                                    value = ((Convert.ToInt32(value, 16)) / 2).ToString("X");
                            }
                        }
                        // For bitCommand addresses the commandChar entry is turned into a 0/1
                        // "value" entry by testing its hex text against the address's bitValue
                        // mask.
                        if (stng.ValueType.CompareTo(ConfigSettingsValueType.bitCommand.ToString()) == 0)
                        {
                            if (setting.Name.CompareTo(ConfigSettingsValueType.commandChar.ToString()) == 0)
                            {
                                int value_Read = int.Parse(value, System.Globalization.NumberStyles.HexNumber);
                                int value_presentbitValue = int.Parse(stng.Values.Find(x => x.Name == "bitValue").Value, System.Globalization.NumberStyles.HexNumber);
                                // For example, text "0C" (12) with bitValue "04" gives 12 & 4 = 4,
                                // which equals the mask, so "1". A zero reading keeps the original
                                // text but is still renamed.
                                if (value_Read != 0)
                                    value = (value_Read & value_presentbitValue) == value_presentbitValue ? "1" : "0";
                                settingKey = "value";
                            }
                        }
                        SettingsValues.Add(new SettingValue(settingKey, value));
                    }
                    // Adds one ("languageName", "Eng") pair per address entry whenever
                    // _additionalStngs is not empty, so a Setting with three addresses gets three
                    // of them.
                    if (this._additionalStngs.Count > 0)
                        valueSetting.Add(new SettingValue("languageName", "Eng"));
                    addrValuesSetting.Add(new SettingAddrNValues(stng.Address, stng.ValueType, SettingsValues));
                }
                // Built last, so an exception anywhere earlier leaves the returned list empty.
                format8200ReaderSettings.Add(new Setting(stngUI[0].OptionID, stngUI[0].ItemID, addrValuesSetting, valueSetting));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return format8200ReaderSettings;
        }

        /// <summary>
        /// Moves the visible controls to the reader or file state, group by group, using the same
        /// conversion and matching rules as ConfigUpdate8200ReaderCurrentCtrls, and checks the
        /// first control of "CommNoChange" while skipping "No Change".
        /// </summary>
        void ConfigUpdateUI8200()
        {
            try
            {
                foreach (string key in this._configAllControls.Keys)
                {
                    if (key.Equals("CommNoChange"))
                        ((RadioButton)this._configAllControls[key].First()).IsChecked = true;
                    else if (!key.Equals("No Change"))
                    {
                        foreach (Control editUiSession in this._configAllControls[key])
                        {
                            List<Setting> presentSettings = (List<Setting>)editUiSession.DataContext;
                            List<Setting> convertedReaderSettings = this.ConfigFormat8200ReaderSetting(editUiSession, presentSettings);
                            if (editUiSession is CheckBox)
                            {
                                bool isChecked = IsConfigCheckBoxChecked(convertedReaderSettings, false, false);
                                ((CheckBox)editUiSession).IsChecked = isChecked;
                                // As when recording state, only the first check box in a group is
                                // set.
                                break;
                            }
                            if (editUiSession is Slider)
                            {
                                string sliderConfigVal = string.Empty;
                                // Unlike ConfigUpdate8200ReaderCurrentCtrls, the slider here reads
                                // from the selected device or from the file, by the same
                                // IsCurrConfigFileStngs choice used in the conversion.
                                if (!IsCurrConfigFileStngs)
                                {
                                    sliderConfigVal = _CodeDevice[SelectedIndex].RetrieveConfigStngs8200(CR82xxConfigCMDResponse, convertedReaderSettings[0].AddrNValues[0].Address);
                                }
                                else
                                {
                                    sliderConfigVal = _fileSettings8200.ContainsKey(convertedReaderSettings[0].AddrNValues[0].Address) ? _fileSettings8200[convertedReaderSettings[0].AddrNValues[0].Address] : null;
                                }
                                if (sliderConfigVal != null)
                                {
                                    // The parsed number is integer-divided by the group's
                                    // ValueMultiplier: hex "3C" (60) with multiplier 10 gives
                                    // slider position 6, and a remainder is dropped.
                                    if (!_configSliderDecNMultiplier[key].DecimalValue)
                                        sliderConfigVal = ((int.Parse(sliderConfigVal)) / _configSliderDecNMultiplier[key].ValueMultiplier).ToString();
                                    else
                                        sliderConfigVal = ((int.Parse(sliderConfigVal, System.Globalization.NumberStyles.HexNumber)) / _configSliderDecNMultiplier[key].ValueMultiplier).ToString();
                                }

                                // A null reading falls back to GetConfigItemTrackValue; an empty
                                // string is not null and reaches int.Parse, which throws into the
                                // outer catch.
                                int trackValue = int.Parse(sliderConfigVal ?? GetConfigItemTrackValue(convertedReaderSettings, true, _configSliderDecNMultiplier[key].DecimalValue).ToString());
                                ((Slider)editUiSession).Value = trackValue;
                            }
                            else if (!presentSettings.Except(convertedReaderSettings, new SettingComparer()).Any())
                            {
                                if (editUiSession is RadioButton)
                                {
                                    ((RadioButton)editUiSession).IsChecked = true;
                                    break;
                                }
                                // Combo box items are selected only when their parent ComboBox is
                                // enabled, and there is no break, so each matching item is
                                // selected in turn.
                                if (editUiSession is ComboBoxItem && ((ComboBox)editUiSession.Parent).IsEnabled)
                                {
                                    ((ComboBoxItem)editUiSession).IsSelected = true;
                                }
                            }
                        }
                    }
                }
                // Runs only for file-loaded settings that contain the "CMMO_CM" address, and shows
                // the resource message after all controls are set.
                if (IsCurrConfigFileStngs && _fileSettings8200.ContainsKey("CMMO_CM"))
                {
                    MessageBox.Show(MainWindowRes.ConfigLoadCRBfileStngsMisMatch, ResourceLibrary.Brand.Properties.Resources.WindowTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Walks the items of currentViewSelectedItem and produces one (field, RegValues) pair per
        /// address of each displayed setting; recallDefaults is set when a "ResetDefaults" item
        /// without a display control is found.
        /// </summary>
        public List<KeyValuePair<string, RegValues>> GetModifiedMnemonicSettings(out bool recallDefaults, ref List<SettingValue> lstAddStngs)
        {
            List<KeyValuePair<string, RegValues>> regValues = new List<KeyValuePair<string, RegValues>>();
            recallDefaults = false;
            // foreach casts every item to ConfigListItem, so any other item type throws
            // InvalidCastException.
            foreach (ConfigListItem configItem in currentViewSelectedItem.Items)
            {
                if (configItem.DisplayControl != null)
                {
                    // Values come from _configCurrDisplaySettings by OptionID, not from the
                    // DataContext settings; the DataContext only supplies which OptionIDs to emit.
                    foreach (Setting setting in (List<Setting>)configItem.DisplayControl.DataContext)
                    {
                        foreach (SettingAddrNValues stng in this._configCurrDisplaySettings[setting.OptionID].Stngs)
                        {
                            // The field name is the address with each underscore turned into S,
                            // for example "AB_CD" becomes "ABSCD".
                            string configAddrField = stng.Address.Replace("_", "S");
                            string configVal = null;
                            string configKey = null;
                            if (stng.ValueType.CompareTo(ConfigSettingsValueType.mnemonic.ToString()) == 0)
                            {
                                // mnemonic and value types send the "value" entry with a null key;
                                // Find returns null when that entry is missing, so reading .Value
                                // then throws.
                                configVal = stng.Values.Find(x => x.Name == "value").Value;
                            }
                            if (stng.ValueType.CompareTo(ConfigSettingsValueType.value.ToString()) == 0)
                            {
                                configVal = stng.Values.Find(x => x.Name == "value").Value;
                            }
                            // bitCommand sends its bitValue mask; the key is "Q" when the value is
                            // "0", "O" otherwise, or the commandChar text when there is no "value"
                            // entry.
                            if (stng.ValueType.CompareTo(ConfigSettingsValueType.bitCommand.ToString()) == 0)
                            {
                                configVal = stng.Values.Find(x => x.Name == "bitValue").Value;
                                SettingValue value = stng.Values.Find(x => x.Name == "value");
                                if (value != null)
                                {
                                    configKey = value.Value == "0" ? "Q" : "O";
                                }
                                else
                                {
                                    configKey = stng.Values.Find(x => x.Name == ConfigSettingsValueType.commandChar.ToString()).Value;
                                }
                            }
                            // bitRange doubles a decimal value and writes it in hex with key "O":
                            // "15" becomes 30, written "1E".
                            if (stng.ValueType.CompareTo(ConfigSettingsValueType.bitRange.ToString()) == 0)
                            {
                                configVal = (int.Parse(stng.Values.Find(x => x.Name == "value").Value) * 2).ToString("X");
                                configKey = "O";
                            }
                            // Only this field is wrapped in double quotes; value types other than
                            // the four handled above leave configVal null and are still added.
                            if (configAddrField == "LAINSAL")
                                configVal = "\"" + configVal + "\"";
                            regValues.Add(new KeyValuePair<string, RegValues>(configAddrField, new RegValues(configVal, configKey)));
                        }
                    }
                }
                else if (configItem.ConfigOptionID.Equals("ResetDefaults"))
                {
                    // Items without a display control add no pairs; they only set the flag, and
                    // only for "ResetDefaults".
                    recallDefaults = true;
                }
            }
            return regValues;
        }
        /// <summary>
        /// Sends each command line of a text file to the reader, pausing 500 ms after each, and
        /// returns true when the file ends or the flag stops it, or false after showing an
        /// exception message.
        /// </summary>
        public async Task<bool> DownloadFile_8200crccs(CodeDevice reader, string filePath)
        {
            try
            {
                string line;
                StreamReader fileReader = new StreamReader(filePath);
                while ((line = fileReader.ReadLine()) != null)
                {
                    if (line.Length > 0)
                    {
                        // Everything after the first "//" is dropped and the rest trimmed, so "
                        // ABC // note" is sent as "ABC".
                        line = line.Split(new string[] { "//" }, StringSplitOptions.None)[0].Trim();

                        // Blank lines, lines left empty after trimming and lines starting with ";"
                        // are never sent.
                        if (!string.IsNullOrEmpty(line) && !(line.StartsWith(";")))
                        {
                            // Checked before each send, so a flag set during the previous delay
                            // stops the download before the next line, and the flag is cleared for
                            // the next run.
                            if (DevChangeOccurred)
                            {
                                DevChangeOccurred = false;
                                break;
                            }
                            reader.TerminalSendData(line);


                            // The await frees the calling thread during the pause; in a WPF window
                            // the method resumes on the UI thread.
                            await Task.Delay(500);
                        }
                    }
                }
                fileReader.Close();
                // Returns true also when the flag stopped the loop early, so true does not mean
                // every line was sent.
                return true;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                return false;
            }

        }
        /// <summary>
        /// Turns a leading "2f" marker into "/": input that does not start with "2f" is returned
        /// unchanged. Every occurrence is replaced, not just the first.
        /// </summary>
        string ConvertBinaryPSToString8200(string settings, bool prefixString)
        {
            if (settings.StartsWith("2f"))
            {
                // For example "2f/AB" becomes "/AB", which then has no "2f" left and stays as is.
                if (settings.StartsWith("2f/"))
                {
                    settings = settings.Replace("2f/", "/");
                }

                // "2fAB" has no slash, so it becomes "/AB"; "2f/X2fY" becomes "/X2fY" above and
                // then loses its "2f" here, giving "/XY".
                if (settings.Contains("2f") && settings.Contains("/"))
                {
                    settings = settings.Replace("2f", "");
                }
                else
                {
                    settings = settings.Replace("2f", "/");
                }
            }
            return settings;

        }
        /// <summary>
        /// Splits a prefix or suffix reply into tokens; the framed form is cut at its markers and
        /// each piece normalized before tokenizing, and any other text is tokenized whole.
        /// </summary>
        List<string> ConfigParsePrefixSuffix8200(string prefixsuffix)
        {
            List<string> lstParsedPs = new List<string>();
            string[] ParsedPs = new string[0];

            if (prefixsuffix.Contains("/01Y/1ean/"))
            {
                // For example "/01Y/1ean/ABC/04" yields the single piece "ABC". Empty pieces are
                // dropped.
                ParsedPs = prefixsuffix.Split(new string[] { "/01Y/1ean/", "/04" }, StringSplitOptions.RemoveEmptyEntries);
            }
            if (ParsedPs.Length > 0)
            {
                foreach (string ps in ParsedPs)
                {
                    string sROfPS = ConvertBinaryPSToString8200(ps, true);
                    foreach (string readerPS in ConfigParsePSEachString8200(sROfPS))
                    {
                        lstParsedPs.Add(readerPS);
                    }
                }
            }
            else
            {
                // Also reached when the marker is present but nothing is left between markers, in
                // which case the raw string, markers included, is tokenized.
                foreach (string readerPS in ConfigParsePSEachString8200(prefixsuffix))
                {
                    lstParsedPs.Add(readerPS);
                }
            }

            return lstParsedPs;
        }
        /// <summary>
        /// Splits text into tokens: known _dicConfigPS values starting with "/" (four, three or two
        /// characters long, the longest tried first), single plain characters, and runs of
        /// slash-hex pairs decoded as percent-escapes.
        /// </summary>
        List<string> ConfigParsePSEachString8200(string ps)
        {
            List<string> psCharString = new List<string>();
            // Holds a pending run of slash-hex triples, such as "/41/42"; contHex is true while
            // one is pending.
            string tmpCollectBPS = string.Empty;
            bool contHex = false;
            for (int ctr = 0; ctr < ps.Length; ctr++)
            {
                string ch = ps[ctr].ToString();

                // Plain characters skip every check below and become single-character tokens.
                if (ch.StartsWith(@"/"))
                {
                    // The length test keeps Substring in range; a match of four characters is
                    // taken before any shorter one.
                    if ((ctr + 4) <= ps.Length && _dicConfigPS.ContainsValue(ps.Substring(ctr, 4)))
                    {
                        if (contHex)
                        {
                            // A pending run is flushed before any token is added, with "/" turned
                            // into "%" and unescaped, so "/41/42" becomes "%41%42" and then "AB",
                            // keeping the output in input order.
                            psCharString.Add(Uri.UnescapeDataString(tmpCollectBPS.Replace("/", "%")));
                            contHex = false;
                        }
                        psCharString.Add(ps.Substring(ctr, 4));
                        // The loop's own ctr++ adds one more, so the scan moves just past the 4
                        // matched characters.
                        ctr += 3;
                        continue;
                    }
                    else if ((ctr + 3) <= ps.Length && _dicConfigPS.ContainsValue(ps.Substring(ctr, 3)))
                    {

                        // Same flush and skip as the four-character case, for three-character
                        // values.
                        if (contHex)
                        {
                            psCharString.Add(Uri.UnescapeDataString(tmpCollectBPS.Replace("/", "%")));
                            contHex = false;
                        }
                        psCharString.Add(ps.Substring(ctr, 3));
                        ctr += 2;
                        continue;
                    }
                    else if ((ctr + 2) <= ps.Length)
                    {
                        string stng = string.Empty;
                        // When a digit and one more character follow "/", the two characters after
                        // the slash are the candidate, and the slash itself is dropped. Otherwise
                        // the slash and the next character are the candidate.
                        if (char.IsNumber(ps[ctr + 1]) && (ctr + 3) <= ps.Length)
                        {
                            stng = ps.Substring(ctr + 1, 2);
                        }
                        else
                        {
                            stng = ps.Substring(ctr, 2);
                        }
                        if (_dicConfigPS.ContainsValue(stng))
                        {
                            if (contHex)
                            {
                                psCharString.Add(Uri.UnescapeDataString(tmpCollectBPS.Replace("/", "%")));
                                contHex = false;
                            }
                            psCharString.Add(stng);
                            // Past the 2 characters of a code taken with its slash, or the 3 of
                            // a slash and two digits.
                            ctr += stng.StartsWith(@"/") ? 1 : 2;
                            continue;
                        }
                        else if ((ctr + 1) <= ps.Length && _dicConfigPS.ContainsValue(ps.Substring(ctr, 2)))
                        {
                            // Only adds something new when the first candidate was the digit pair;
                            // the slash and digit are then tried as a two-character value.
                            psCharString.Add(ps.Substring(ctr, 2));
                            ctr += 1;
                            continue;
                        }
                        else if ((ctr + 3) <= ps.Length)
                        {
                            // An unknown slash with at least two characters after it is taken as a
                            // hex byte: the three characters join the pending run and the scan
                            // skips past them.
                            if (contHex)
                            {
                                tmpCollectBPS += ps.Substring(ctr, 3);
                            }
                            else
                            {
                                tmpCollectBPS = ps.Substring(ctr, 3);
                            }
                            contHex = true;
                            ctr += 2;
                            continue;
                        }
                    }
                    else if ((ctr + 2) <= ps.Length && _dicConfigPS.ContainsValue(ps.Substring(ctr, 2)))
                    {
                        psCharString.Add(ps.Substring(ctr, 2));
                        ctr += 1;
                        continue;
                    }
                }

                // Reached for a plain character, or for a slash that matched nothing and had too
                // few characters after it; that slash is emitted as a token of its own.
                if (contHex)
                {
                    psCharString.Add(Uri.UnescapeDataString(tmpCollectBPS.Replace("/", "%")));
                    contHex = false;
                }
                psCharString.Add(ch);
            }

            // Flushes a run that reaches the end of the text, so trailing slash-hex pairs are not
            // lost.
            if (contHex)
            {
                psCharString.Add(Uri.UnescapeDataString(tmpCollectBPS.Replace("/", "%")));
                contHex = false;
            }



            return psCharString;
        }
        /// <summary>
        /// Replaces the whole prefix or suffix list with items built from the reader text, so
        /// calling it twice with the same text does not duplicate entries.
        /// </summary>
        void ConfigPrefixSuffix8200(string PS, bool isPrefix)
        {
            if (isPrefix)
                configPrefixList.Clear();
            else
                configSuffixList.Clear();
            // Empty tokens, which the hex decoding can produce, are skipped.
            foreach (string separatedPS in ConfigParsePrefixSuffix8200(PS))
            {
                if (!string.IsNullOrEmpty(separatedPS))
                {
                    ConfigPSListItem configItemPS = new ConfigPSListItem();
                    // A known value is mapped back to its _dicConfigPS key through
                    // DLUtility.GetKey, the same key the matching button handler would pass.
                    if (_dicConfigPS.ContainsValue(separatedPS))
                    {
                        configItemPS = AddConfigPSItem(DLUtility.GetKey(_dicConfigPS, separatedPS));
                    }
                    else if (separatedPS == " ")
                    {
                        // A lone space becomes the "<Space>" item; any other unmatched text
                        // becomes a free-text item.
                        configItemPS = AddConfigPSItem("<Space>");
                    }
                    else
                    {
                        configItemPS = AddConfigFreeTexField(separatedPS);
                    }
                    // isPrefix sends the item to the same list that was cleared at the start.
                    ConfigAddPSToOutputLstBox(configItemPS, isPrefix);
                }
            }
        }

    }
}
