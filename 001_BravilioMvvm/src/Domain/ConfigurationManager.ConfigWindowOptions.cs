using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Xml;
using System.Windows.Media.Effects;
using System.Windows.Controls.Primitives;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using Ionic.Zlib;
using Bravilio.Mvvm.Configuration;
using ConfigDependencyType = Bravilio.Mvvm.Domain.ConfigurationFactory.DependentPropertyType;
using System.Windows.Automation.Provider;

namespace Bravilio.Mvvm.Domain
{
    /// <summary>
    /// Configuration options thats used by Scanner
    /// </summary>
    public partial class ConfigurationManager : Window
    {
        /// <summary>
        /// Reads one option's scanner values into _configCurrDisplaySettings and returns its check
        /// state. defaults picks the default config over the current one, and addBitValue also
        /// merges default-on bits into _fileDefaultSettings. The data context must be a
        /// List&lt;Setting&gt;; any failure is shown in a message box and the method returns
        /// whatever isChecked held at that point.
        /// </summary>
        private bool IsConfigCheckBoxChecked(object dataContext, bool defaults = false, bool addBitValue = false)
        {
            // The cast throws for any other data context type, and the catch below then reports it
            // in a message box.
            List<Setting> settings = (List<Setting>)dataContext;
            // Only matters when the list holds more than one setting, where it carries the check
            // state of the address evaluated before.
            bool populateCheckState = false;
            bool isChecked = false;

            try
            {
                //loop for each Control which has multiple address to set & retrieve Value
                foreach (Setting setting in settings)
                {

                    // Built fresh for each setting so the stored CurrentControlSetting never
                    // shares a list with the XML definition.
                    List<SettingAddrNValues> opItemSettings = new List<SettingAddrNValues>();

                    //loop for each address of the Control that has multiple address to set & retrieve Value
                    foreach (SettingAddrNValues addrNValues in setting.AddrNValues)
                    {
                        string onOffValue = null;
                        string currSetValue, defaultValue;

                        //new instance of the setting as this new instance will be stored in _configCurrDisplaySettings dictionary
                        List<SettingValue> currSettingVal = new List<SettingValue>();
                        // Every address must define defaultValue, and the branches below also rely
                        // on checkedValue/uncheckedValue or bitValue plus entries with values "O"
                        // and "Q". Find returns null for a missing entry, so reading .Value on it
                        // throws.
                        List<SettingValue> currADDRSettingVal = addrNValues.Values;

                        //assign default value first in case of not found any response in either current or default config
                        currSetValue = currADDRSettingVal.Find(x => x.Name == "defaultValue").Value;

                        // The value type is matched by ordinal comparison with the enum name, so
                        // the XML text must spell the name exactly.
                        if (addrNValues.ValueType.CompareTo(ConfigSettingsValueType.value.ToString()) == 0) // a HEX value is a Command Pair, which needs to be evaluated if bit settings are ON (Pair matches the Value)
                        {
                            if (defaults){
                                defaultValue = this.GetDefaultConfigAddrValue(addrNValues.Address);
                            }
                            else
                            {
                                defaultValue = this.GetCurrentConfigAddrValue(addrNValues.Address);
                            }

                            // An empty or missing scanner response keeps the XML defaultValue as
                            // the value under comparison.
                            if (!string.IsNullOrEmpty(defaultValue))
                            {
                                currSetValue = defaultValue;
                            }

                            //Compare Default Retrieved Setting Value with the XML checkedValue, if matches set isChecked as TRUE else FALSE
                            isChecked = (currADDRSettingVal.Find(x => x.Name == "checkedValue").Value == currSetValue) ? true : false;

                            //add the setting for storage based on check state.
                            //true: checkedValue(retrieved) else false:uncheckedValue
                            if (isChecked) onOffValue = currSetValue;
                            else onOffValue = currADDRSettingVal.Find(x => x.Name == "uncheckedValue").Value;

                            // Only the on or off value is stored under "value", which is what
                            // ConfigSettingsValueCompare matches dependencies against.
                            currSettingVal.Add(new SettingValue("value", onOffValue));
                        }
                        else if (addrNValues.ValueType.CompareTo(ConfigSettingsValueType.bitCommand.ToString()) == 0)// a Command that has bits have to be evaluated for their bit values and stored
                        {
                            //bit value in Hex
                            string bitValue = currADDRSettingVal.Find(x => x.Name == "bitValue").Value;

                            // The mask is stored next to the on or off flag so later updates know
                            // which bits this option owns.
                            currSettingVal.Add(new SettingValue("bitValue", bitValue));

                            if (defaults){
                                defaultValue = this.GetDefaultConfigAddrValue(addrNValues.Address);
                            }
                            else{
                                defaultValue = this.GetCurrentConfigAddrValue(addrNValues.Address);
                            }

                            if (!string.IsNullOrEmpty(defaultValue))
                            {
                                currSetValue = defaultValue;

                                // Both strings are hex; a non-hex response throws here and ends
                                // the whole loop through the catch.
                                int responseValue = int.Parse(currSetValue, System.Globalization.NumberStyles.HexNumber);
                                // The option counts as on only when every bit of the mask is set
                                // in the response. For example, response 0x2C with mask 0x0C gives
                                // 0x0C, which is "1"; with mask 0x11 it gives 0x00, which is "0".
                                int bitCmdValue = int.Parse(bitValue, System.Globalization.NumberStyles.HexNumber);

                                //an AND operator is performed to get the resulting bit set status
                                if ((responseValue & bitCmdValue) == bitCmdValue)
                                {
                                    currSetValue = "1";
                                }
                                else
                                {
                                    currSetValue = "0";
                                }
                            }

                            //value checked from cr82xx (0) -> true if the command char doesn't match the unchecked command value  -> and onOffValue is a ZERO
                            if (currSetValue.CompareTo("0") == 0)
                            {
                                // When the bit is clear, the option shows checked unless "Q" is
                                // the unchecked command char. A checked option with a clear bit
                                // must be sent through command Q, so its bits are recorded.
                                isChecked = (currADDRSettingVal.Find(x => x.Value == "Q").Name != "uncheckedCommandChar");
                                onOffValue = "0";

                                //check and pass the Bit Settings that needs to be taken into consideration to scan via Command Q
                                if (isChecked)
                                    this.ConfigCommandQNotClearBits(addrNValues.Address, bitValue);

                            }
                            else //value checked from cr82xx (1) -> true if the command char matches the checked command value and -> and onOffValue is a ONE
                            {
                                // When the bit is set, the option shows checked unless "O" is the
                                // unchecked command char. An unchecked option with a set bit is
                                // likewise recorded for command Q.
                                isChecked = (currADDRSettingVal.Find(x => x.Value == "O").Name != "uncheckedCommandChar");
                                onOffValue = "1";

                                //check and pass the Bit Settings that needs to be taken into consideration to scan via Command Q
                                if (!isChecked)
                                    this.ConfigCommandQNotClearBits(addrNValues.Address, bitValue);
                            }

                            // While restoring defaults, bits whose XML default is on are ORed into
                            // the default value kept for their address.
                            if (addBitValue)
                            {
                                //Take Defaults while restoring defaults
                                if (currADDRSettingVal.Find(x => x.Value == "O").Name == "checkedCommandChar")
                                {
                                    if (currADDRSettingVal.Find(x => x.Name == "defaultValue").Value == "1")
                                    {
                                        // The address key is the hex address parsed to an int, so
                                        // it must be valid hex.
                                        int intAddr = int.Parse(addrNValues.Address, System.Globalization.NumberStyles.HexNumber);

                                        if(this._fileDefaultSettings.ContainsKey(intAddr))
                                        {
                                            // OR keeps bits that other options merged earlier at
                                            // the same address. For example, a stored "4" with
                                            // mask "10" becomes "14".
                                            this._fileDefaultSettings[intAddr] = (int.Parse(this._fileDefaultSettings[intAddr], System.Globalization.NumberStyles.HexNumber) | int.Parse(bitValue, System.Globalization.NumberStyles.HexNumber)).ToString("X");
                                        }
                                        else
                                        {
                                            // The first option at an address stores its mask as
                                            // given, without normalising it to uppercase.
                                            this._fileDefaultSettings.Add(intAddr, bitValue);
                                        }
                                    }
                                }
                            }


                            currSettingVal.Add(new SettingValue("value", onOffValue));
                        }
                        else if (addrNValues.ValueType.CompareTo(ConfigSettingsValueType.mnemonic.ToString()) == 0) // a Command that has multiple address + Mnemonics as against Bit Values to be evaluated (Eg : interface)
                        {
                            // Mnemonic values come either from the live CR82xx response or from
                            // the loaded file settings, keyed by the address string as it stands.
                            if (!this.IsCurrConfigFileStngs)
                            {
                                defaultValue = this._CodeDevice[this.SelectedIndex].RetrieveConfigStngs8200(ConfigurationManager.CR82xxConfigCMDResponse, addrNValues.Address);
                            }
                            else
                            {
                                defaultValue = this._fileSettings8200.ContainsKey(addrNValues.Address) ? this._fileSettings8200[addrNValues.Address] : null;
                            }

                            if (!string.IsNullOrEmpty(defaultValue))
                            {
                                currSetValue = defaultValue;
                            }

                            //Compare Default Retrieved Setting Value with the XML checkedValue, if matches set isChecked as TRUE else FALSE
                            isChecked = (currADDRSettingVal.Find(x => x.Name == "checkedValue").Value == currSetValue) ? true : false;

                            //add the setting for storage based on check state.
                            //true: checkedValue(retrieved) else false:uncheckedValue
                            if (isChecked) onOffValue = currSetValue;
                            else onOffValue = currADDRSettingVal.Find(x => x.Name == "uncheckedValue").Value;

                            currSettingVal.Add(new SettingValue("value", onOffValue));
                        }
                        // The address and type are copied and paired with the newly evaluated
                        // values.
                        opItemSettings.Add(new SettingAddrNValues(addrNValues.Address, addrNValues.ValueType, currSettingVal));

                        //populate the check state
                        if (settings.Count > 1)
                        {
                            // With several settings, the state is passed on across addresses and
                            // then reset. isChecked ends false after every address, so for a
                            // multi-setting list the method always returns false. The state is
                            // kept only in populateCheckState.
                            if ((!populateCheckState) || (!isChecked))
                            {
                                populateCheckState = isChecked;
                                isChecked = false;
                            }
                        }
                    }

                    //store for further user settings backup
                    //updating only the changed settings
                    if (!_configCurrDisplaySettings.ContainsKey(setting.OptionID))
                    {
                        // An existing entry is replaced, not merged, so the most recent evaluation
                        // wins.
                        _configCurrDisplaySettings.Add(setting.OptionID, new CurrentControlSetting(setting.ItemID, opItemSettings));
                    }
                    else
                    {
                        _configCurrDisplaySettings[setting.OptionID] = new CurrentControlSetting(setting.ItemID, opItemSettings);
                    }
                }
            }
            catch (Exception x)
            {
                // Errors are shown and not rethrown, so the caller cannot tell a failure from an
                // unchecked result.
                MessageBox.Show(x.Message);
            }

            // This reflects only the last address evaluated.
            return isChecked;
        }


        /// <summary>
        /// Conf Check boxes have some commands that refer to a HEX VALUE as against single char command.
        /// In such scenarios, typically, each BIT is to be SET on processed wilst some to be CLEARED.
        /// This functions helps to manage parsing of Check State.
        /// </summary>
        public bool ConfigCommandQNotClearBits(string address, string bitValue)
        {
            /* command pair defined in the configuration xml*/
            try
            {
                // Throws on a non-hex address. The catch turns that into a false return with a
                // message box.
                int intAddr = int.Parse(address, System.Globalization.NumberStyles.HexNumber);

                //if default value satisfies the valid check state, no expections, move forward
                if (!this.IsConfigCommandQDiffer(intAddr, bitValue))
                {
                    // The mask is recorded only when IsConfigCommandQDiffer reports no difference.
                    // A later call for the same address overwrites the earlier mask; it does not
                    // combine them.
                    if(!this._fileCommandQDiffStngs.ContainsKey(intAddr))
                    {
                        this._fileCommandQDiffStngs.Add(intAddr, bitValue);
                    }
                    else
                    {
                        this._fileCommandQDiffStngs[intAddr] = bitValue;
                    }
                }


                // Returns true whether or not anything was recorded.
                return true;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message + " Function Name : " + "ConfigCommandQNotClearBits");
                return false;
            }
        }

        /// <summary>
        /// To find whether a control that has a DependantItem
        /// </summary>
        /// <param name="option">XMLNode that defines the dependency for the current control</param>
        /// <param name="control">Object of the Control that has a dependency</param>
        /// <param name="groupBox">Control that serves as a parent for the Control that has a dependency</param>
        private ConfigDependencyType ParseConfigDependency(XmlNode option, Object control,Control groupBox)
        {
            // Returns None when the option has no optionIDREFDependency node. Otherwise it returns
            // the type of the last dependency node parsed.
            ConfigDependencyType dependenyType = ConfigDependencyType.None;
            // Every dependency node must carry a "hidden" attribute. Reading Value on a missing
            // one throws into the catch.
            bool hidden = false;
            try
            {
                // Only direct children of the option are selected.
                XmlNodeList dependencyNodes = option.SelectNodes("optionIDREFDependency");

                //no dependecies defined
                if (dependencyNodes.Count == 0)
                {
                    // dependent type is set to none
                    return dependenyType;
                }

                // loop with every IDREF Tags       
                foreach (XmlNode dependencyNode in dependencyNodes)
                {
                    // Root applies when IDREFDependency children exist. The type then falls back
                    // to OR, and after that to AND, depending on which child tag is present.
                    dependenyType = ConfigDependencyType.Root;
                    hidden = (dependencyNode.Attributes["hidden"].Value == "true") ? true : false;

                    // The lookups are ordered: an AND tag is used only when neither the plain nor
                    // the OR tag exists. A node holding several kinds uses only the first kind
                    // found.
                    XmlNodeList idrefDependencyNodes = dependencyNode.SelectNodes("IDREFDependency");
                    if (idrefDependencyNodes.Count == 0)
                    {
                        //root child is an ID REF OR Dependency
                        idrefDependencyNodes = dependencyNode.SelectNodes("IDREF_OR_Dependency");
                        dependenyType = ConfigDependencyType.OR;
                    }
                    // This runs after the OR lookup, so it applies only when the OR lookup also
                    // found nothing.
                    if (idrefDependencyNodes.Count == 0)
                    {
                        //root child is an ID REF AND Dependency
                        idrefDependencyNodes = dependencyNode.SelectNodes("IDREF_AND_Dependency");
                        dependenyType = ConfigDependencyType.AND;
                    }

                    //keep ID and its its associated data address and value
                    //linked with the dependency name
                    Dictionary<string, List<DependencySubSetting>> nameDependencies = new Dictionary<string, List<DependencySubSetting>>();


                    //loop through it to get information of various dependent controls
                    foreach (XmlNode idrefDependencyNode in idrefDependencyNodes)
                    {
                        //to contain the settings by ID
                        List<DependencySubSetting> optionItemSettings = new List<DependencySubSetting>();

                        //loop through each ID dependency setting controls
                        var dependencyRegisterNodes = idrefDependencyNode.SelectNodes("dependencyRegister");

                        //IDREF control - for dependency
                        foreach (XmlNode dependencyRegisterNode in dependencyRegisterNodes)
                        {
                            // Each dependencyRegister needs an address text node, or reading Value
                            // throws.
                            string address = dependencyRegisterNode.SelectSingleNode("address/text()").Value;

                            //get all other values than address
                            XmlNodeList valueNodes = dependencyRegisterNode.SelectNodes("*[not(self::address)]");

                            //new instance of the setting as this new instance will be stored in _configDependencyItems dictionary
                            List<SettingValue> currSettingVal = new List<SettingValue>();

                            //value of IDREF is set as per some condition -- that must be met to enable them
                            foreach (var valueNode in valueNodes)
                            {
                                // Each attribute becomes a name/value pair. The "value" attribute
                                // uses the enum's name, and other names such as not_eq, lt, GT or
                                // eq are kept as written.
                                foreach (XmlAttribute valueNodeAttribute in ((XmlNode)valueNode).Attributes)
                                {
                                    //there could be four options
                                    //not_eq, lt, GT, eq
                                    var attrName = valueNodeAttribute.Name;
                                    if (attrName.CompareTo(ConfigSettingsValueType.value.ToString()) == 0)
                                    {
                                        currSettingVal.Add(new SettingValue(ConfigSettingsValueType.value.ToString(), valueNodeAttribute.Value));
                                    }
                                    else
                                    {
                                        currSettingVal.Add(new SettingValue(valueNodeAttribute.Name, valueNodeAttribute.Value));
                                    }
                                }

                            }

                            // The list holds every attribute of every non-address child in
                            // document order.
                            optionItemSettings.Add(new DependencySubSetting(address, currSettingVal));
                        }


                        //stored dependent name against its settings
                        //Multiple dependent names may exist with various settings for each Dependency control
                        nameDependencies.Add(idrefDependencyNode.Attributes["dependencyName"].Value, optionItemSettings);
                    }//foreach loop for IDREF dependency

                    // One DependencyItems entry is added for each root dependency node, so a
                    // control can appear more than once and each entry is evaluated on its own.
                    _configDependencyItems.Add(new DependencyItems(control, nameDependencies, dependenyType, hidden, groupBox));
                }//foreach loop for root dependency
            }
            catch (Exception ex)
            {
                // The crash is reported to analytics before the message is shown. Entries already
                // added stay in _configDependencyItems.
                AnalyticsHelper.AnalyticsHelper.TrackCrash(ex);
                MessageBox.Show(ex.Message);
            }

            return dependenyType;

        }
        /// <summary>
        /// Stores a copy of the selected item's setting, updates the differences list for the
        /// removed and the added item, and then re-evaluates dependent controls.
        /// </summary>
        private void ConfigComboBoxSettingChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Only the first setting of the newly selected item's list is used. This assumes
                // the item is a Control whose DataContext is a List<Setting>.
                Setting l_Setting = ((List<Setting>)((Control)e.AddedItems[0]).DataContext).FirstOrDefault();
                // The clones keep the stored values apart from the XML definition objects.
                List<SettingAddrNValues> opItemSettings = ((List<SettingAddrNValues>)l_Setting.AddrNValues.Select(x => x.Clone() as SettingAddrNValues).ToList());

                if (!this._configCurrDisplaySettings.ContainsKey(l_Setting.OptionID))
                {
                    this._configCurrDisplaySettings.Add(l_Setting.OptionID, new CurrentControlSetting(l_Setting.ItemID, opItemSettings));
                }
                else
                {
                    this._configCurrDisplaySettings[l_Setting.OptionID] = new CurrentControlSetting(l_Setting.ItemID, opItemSettings);
                }

                //Evaluate the dependent items as per current settings
                if (e.RemovedItems.Count > 0)
                {
                    this.ConfigUpdateDifferencesFromDefault(e.RemovedItems[0], e);
                }
                this.ConfigUpdateDifferencesFromDefault(e.AddedItems[0], e);
                // This runs after the store so that dependency checks see the new selection.
                this.EnableDisableDependencyItems();
            }
            catch (Exception x)
            {
                MessageBox.Show(x.Message);
            }
        }

        /// <summary>
        /// Tracks which XML file radio button is chosen, and enables OK once one is.
        /// </summary>
        private void ConfigXMLCtrlRdBtnSettingChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                RadioButton selectedItem = (RadioButton)sender;

                if (selectedItem.IsChecked == true)
                {
                    // IndexOf returns -1 when the button is not in the list, which leaves OK
                    // disabled.
                    this._configXMLFileCtrlSelIndex = this._configXMLFileCtrls.IndexOf(selectedItem);
                }

                // This cast throws when the parent is some other panel type; the catch reports it.
                if ((WrapPanel)selectedItem.Parent != null)
                {
                    // FindName looks the button up through the panel's namescope. If it is not
                    // found, btn is null and the next line throws.
                    System.Windows.Controls.Button btn = (((WrapPanel)selectedItem.Parent).FindName("OkButton") as System.Windows.Controls.Button);
                    btn.IsEnabled = this._configXMLFileCtrlSelIndex >= 0;
                }
            }
            catch (Exception x)
            {
                MessageBox.Show(x.Message + " ConfigXMLCtrlRdBtnSettingChanged");
            }
        }
        /// <summary>
        /// to enable /disable dependency controls
        /// </summary>
        private void EnableDisableDependencyItems()
        {
            try
            {
                // The value is saved so it can be restored after DisplayDefault is forced off
                // below.
                bool current_DisplayDefault = this.DisplayDefault;
                //loop through various dependency items that is already in place
                foreach (DependencyItems dependencyControl in this._configDependencyItems)
                {
                    //to evaluate the values against the current control settings to enable the dependent control
                    bool enable = this.ConfigSettingsValueCompare(dependencyControl.NameAndDependencies, dependencyControl.DependentType);

                    //take action of removing the output text
                    if ((!enable && dependencyControl.Hidden) || ((!enable) && ((Control)dependencyControl.DependentItem).IsEnabled))
                    {
                        //control disabled because the setting applied was not modified by Technician
                        if (dependencyControl.Hidden)
                        {
                            ((Control)dependencyControl.DependentItem).Visibility = System.Windows.Visibility.Collapsed;
                        }
                        else
                        {
                            ((Control)dependencyControl.DependentItem).IsEnabled = false;
                        }


                        //reset back to default
                        //control disabled
                        //check and remove from Output text tab
                        DisplayDefault = false;
                        // DisplayDefault is off during this call so the entry is not re-added to
                        // the differences list while it is being removed.
                        this.UpdateConfigListBoxDependentItems(dependencyControl.DependentItem);
                        // The saved value is restored, because later handlers read DisplayDefault.
                        DisplayDefault = current_DisplayDefault;

                        //if visibility of control is hidden, so hide that if it represents a whole section
                        if (dependencyControl.Hidden)
                        {
                            // The whole group box is hidden with it, so any other controls sharing
                            // that box are hidden too.
                            dependencyControl.GroupBox.Visibility = System.Windows.Visibility.Collapsed;
                        }
                    }
                    else//Dependent control to be enabled and display - as per the current setting
                    {
                        // A control that was collapsed and then shown again is reset to its
                        // scanner value before being enabled.
                        if (((Control)dependencyControl.DependentItem).Visibility == System.Windows.Visibility.Collapsed)
                        {
                            ((Control)dependencyControl.DependentItem).Visibility = System.Windows.Visibility.Visible;

                            //if visibility of control is set, so set that if it represents a whole section
                            dependencyControl.GroupBox.Visibility = System.Windows.Visibility.Visible;

                            //re-evaluate to see if this control has to be removed from display
                            //when it was not expected even to be enabled --> done since control was enabled by user as it was hidden earlier
                            CheckNAddToDifferencesTab(dependencyControl.DependentItem);
                        }
                        else if (((Control)dependencyControl.DependentItem).IsEnabled != enable)
                        {
                            //re-evaluate to see if this control has to be removed from display
                            //when it was not expected even to be enabled
                            CheckNAddToDifferencesTab(dependencyControl.DependentItem);
                        }

                        ((Control)dependencyControl.DependentItem).IsEnabled = enable;

                    }
                }
            }
            catch (Exception x)
            {
                MessageBox.Show(x.Message);
            }
        }

        /// <summary>
        /// When sudden enable of controls marked earlier hidden through UI ( to avoid sudden enable of dependency items)
        /// is done, the current display has to be evaluated against default settings before displaying them
        /// </summary>
        /// <param name="dependentItem"></param>
        private void CheckNAddToDifferencesTab(Object dependentItem)
        {
            try
            {
                string optionID;

                //combo box requires special handling
                //since it has list box items that contain the checked box status
                if (dependentItem is ComboBox)
                {
                    //UI settings are maintained as per default XML
                    foreach (ComboBoxItem item in ((ComboBox)dependentItem).Items)
                    {
                        //Option ID to fetch the current settings
                        optionID = ((List<Setting>)item.DataContext).FirstOrDefault().OptionID;

                        //only applicable if the setting has some value set by Scanner
                        if (this._configReaderCurrentControls.ContainsKey(optionID) && item.Equals(this._configReaderCurrentControls[optionID].Item))
                        {
                            // Only the item recorded as current for this option is touched. A
                            // nonzero DefaultValue selects it.
                            item.IsSelected = (this._configReaderCurrentControls[optionID].DefaultValue != 0) ? true : false;
                        }
                    }
                }
                else if (((Control)dependentItem).DataContext != null)
                {
                    //Option ID to fetch the current settings
                    optionID = ((List<Setting>)((Control)dependentItem).DataContext).FirstOrDefault().OptionID;

                    // A control whose DataContext is null is skipped entirely.
                    if (dependentItem is CheckBox)
                    {
                        //UI settings are maintained as per default XML
                        if (this._configReaderCurrentControls.ContainsKey(optionID))
                        {
                            // The checked state is assigned only when it differs, which avoids
                            // raising change handlers for no reason.
                            bool trueValue = ((this._configReaderCurrentControls[optionID].DefaultValue != 0) ? true : false);
                            if (((CheckBox)dependentItem).IsChecked != trueValue)
                            {
                                ((CheckBox)dependentItem).IsChecked = trueValue;
                            }
                        }
                    }
                    else if (dependentItem is Slider)
                    {
                        // The slider takes the reader's numeric value directly.
                        if (this._configReaderCurrentControls.ContainsKey(optionID))
                        {
                            ((Slider)dependentItem).Value = this._configReaderCurrentControls[optionID].DefaultValue;
                        }

                    }
                    else if ((dependentItem is RadioButton) && (optionID != this.ConfigExcepModes[0]))
                    {
                        //must not be handled since we may receive AIM setting as AIM OFF for UPC products (not supporting AIM commands)
                        if (this._configReaderCurrentControls.ContainsKey(optionID) && dependentItem.Equals(this._configReaderCurrentControls[optionID].Item))
                        {
                            // The first exception-mode option is skipped. A value of zero unchecks
                            // the button.
                            bool trueValue = ((this._configReaderCurrentControls[optionID].DefaultValue != 0) ? true : false);
                            if (((RadioButton)dependentItem).IsChecked != trueValue)
                            {
                                ((RadioButton)dependentItem).IsChecked = trueValue;
                            }
                        }
                    }
                }

            }
            catch (Exception x)
            {
                MessageBox.Show(x.Message);
            }
        }

        /// <summary>
        /// To update the value render list for various dependency config controls
        /// </summary>
        /// <param name="control"></param>
        private void UpdateConfigListBoxDependentItems(Object control)
        {
            try
            {
                // to evaluate if the item is to be added or removed so that the scan device is updated with command
                Control item = (Control)control;
                // Entries without a display control are skipped.
                foreach (ConfigListItem listItem in currentViewSelectedItem.Items)
                {
                    if (listItem.DisplayControl != null)
                    {
                        // For a combo box, the match is made against its selected item, not the
                        // box itself.
                        if (item is ComboBox)
                        {
                            if (!listItem.DisplayControl.Equals(((ComboBox)item).SelectedItem))
                            {
                                continue;
                            }

                            // The loop stops after this call because the handler may change the
                            // list.
                            this.ConfigUIUpdateOnOutputListChange(listItem);
                            break;
                        }
                        else
                        {
                            if (listItem.DisplayControl.Equals(item))
                            {
                                this.ConfigUIUpdateOnOutputListChange(listItem);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception x)
            {
                MessageBox.Show(x.Message);
            }
        }

        /// <summary>
        /// to compare the current settings against various settings of the items under dependency
        /// </summary>
        /// <param name="nameDependencies">Name to its dependency properties </param>
        /// <param name="dependentType">is an OR / AND condition - to toggle accordingly </param>
        /// <returns></returns>
        private bool ConfigSettingsValueCompare(Dictionary<string,List<DependencySubSetting>> nameDependencies, ConfigDependencyType dependentType)
        {

            bool isDependentName = false;
            bool isDependentNameExists = false;
            try
            {
                //look over all the current settings and evaluate for dependability
                foreach (CurrentControlSetting currSettingValue in this._configCurrDisplaySettings.Values)
                {
                    //Check for IDREF settings that belongs to the dependent name
                    if (nameDependencies.ContainsKey(currSettingValue.ControlID))
                    {
                        // Both flags are set together, so the ending returns below always agree.
                        isDependentName = true;

                        //When even one setting is available then look for the whether it must be enabled or disabled
                        isDependentNameExists = true;
                        //look through various dependent controls
                        foreach (DependencySubSetting subSetting in nameDependencies[currSettingValue.ControlID])
                        {
                            //loop through the various settings that are supposed to meet preconditions
                            foreach (SettingAddrNValues opItemSetting in currSettingValue.Stngs)
                            {
                                //first check for address of that is set and then contents of that address are checked
                                if (opItemSetting.Address.CompareTo(subSetting.Address) == 0)
                                {
                                    //check if the dependent items have values that are equal to current values and then move to next step
                                    //we consider NOT SIMILAR condition as of now...
                                    if (subSetting.DependentValue.Except(opItemSetting.Values, new SettingValueComparer()).Any())
                                    {
                                        //when values don't match, a "NOT" operation is applied and hence AND could be set False
                                        if ((dependentType == ConfigDependencyType.AND) || (dependentType == ConfigDependencyType.Root))
                                        {
                                            // Root and AND fail on the first mismatch.
                                            return false;
                                        }
                                    }
                                }
                            }
                        }
                        //all the requirements for an OR condition
                        if ((dependentType == ConfigDependencyType.OR) || (dependentType == ConfigDependencyType.Root))
                        {
                            // For OR and Root, any named control found in the settings is enough,
                            // whatever its values.
                            return isDependentName;
                        }
                    }
                }
            }
            catch (Exception x)
            {
                MessageBox.Show(x.Message);
            }

            // For AND, this is true only when every named control matched.
            if (!isDependentNameExists)
            {
                return isDependentName;
            }
            return isDependentNameExists;

        }

        /// <summary>
        /// performs the update of the output list when any modification is done by the technician through the UI
        /// </summary>
        /// <param name="sender">object -- based on its type distinct action will be performed</param>
        /// <param name="e">RotedEventArgs -- based on its type distinct action will be performed</param>
        private void ConfigUpdateDifferencesFromDefault(Object sender, RoutedEventArgs e)
        {
            try
            {
                // The defaults compared against come either from the XML or from the reader, as
                // IsXMLCurrentDefault decides.
                Dictionary<string, DefaultControls> ConfigDefaultControls = IsXMLCurrentDefault ? this._configXMLDefaultControls : this._configReaderDefaultControls;

                string l_optionIDVal;

                //avoid adding to output list while the application initializes
                foreach (Control control in this._initStartUpSelection)
                {
                    // Controls selected during startup are ignored, so that initial values do not
                    // show up as differences.
                    if (control.Equals((Control)sender))
                    {
                        return;
                    }
                }

                l_optionIDVal = ((List<Setting>)((Control)sender).DataContext).FirstOrDefault().OptionID;

                //we only support Radio Buttons which are having different option ID. Those radio buttons that share option ID
                //particularly the AIM Radio button that contain option ID as per xml is set as AIM OFF when the scanner hardware
                //does not support AIM functions (like UPC scanners) and hence causing an exception to occur during unchecked items list update.
                if (sender is RadioButton)
                {
                    // The first exception-mode option is let through even when it has no default
                    // entry.
                    if ((ConfigDefaultControls.ContainsKey(l_optionIDVal) || (l_optionIDVal == this.ConfigExcepModes[0])) && this.DisplayDefault)
                    {
                        if (((RadioButton)sender).IsChecked == true)
                        {
                            this.ConfigAddToDifferencesFromDefaultTab(sender, null, null);
                        }
                        else
                        {
                            this.ConfigRemoveAllFromOutputTextTab(l_optionIDVal, false);
                        }
                    }
                }
                else if (sender is CheckBox)
                {

                    // The stale entry is removed first, so re-adding it cannot leave a duplicate.
                    if (currentViewSelectedItem.Items.Count > 0)
                    {
                        this.ConfigRemoveAllFromOutputTextTab(l_optionIDVal, false);
                    }

                    if (ConfigDefaultControls.ContainsKey(l_optionIDVal) && this.DisplayDefault)
                    {
                        this.ConfigAddToDifferencesFromDefaultTab(sender, null, null);
                    }

                }
                else if (sender is ComboBoxItem)
                {
                    if (ConfigDefaultControls.ContainsKey(l_optionIDVal) && this.DisplayDefault)
                    {
                        if (((ComboBoxItem)sender).IsSelected)
                        {
                            this.ConfigAddToDifferencesFromDefaultTab(sender, null, null);
                        }
                        else
                        {
                            this.ConfigRemoveAllFromOutputTextTab(l_optionIDVal, false);
                        }
                    }
                }
                else if (sender is Slider)
                {
                    RoutedPropertyChangedEventArgs<double> sliderArgs = (RoutedPropertyChangedEventArgs<double>)e;
                    // This throws KeyNotFoundException when the option has no default entry, and
                    // the catch shows it.
                    var val = ConfigDefaultControls[l_optionIDVal].DefaultValue;


                    // The old entry is dropped whenever either the old or the new slider value
                    // differs from the default.
                    if ((sliderArgs.OldValue != val) || (sliderArgs.NewValue != val))
                    {
                        this.ConfigRemoveAllFromOutputTextTab(l_optionIDVal, false);
                    }

                    if (this.DisplayDefault)
                    {
                        this.ConfigAddToDifferencesFromDefaultTab(sender, null, null);
                    }

                    // Records the new slider value against its setting.
                    this.SetConfigItemTrackValue(((Slider)sender).DataContext, ((Slider)sender).Value);
                }
            }
            catch (Exception x)
            {
                MessageBox.Show(x.Message);
            }
        }

        /// <summary>
        /// when control is manually set to the value per the technician preference
        /// </summary>
        /// <param name="sender">object when evaluated distinct operation will be performed</param>
        /// <param name="PSStartWith">to say what the ItemValue will start with</param>
        /// <param name="PSSlist">List of values that will be displayed in one list item</param>
        internal int ConfigAddToDifferencesFromDefaultTab(object sender, string PSStartWith, string PSSlist)
        {
            bool isListViewSelected = false;
            var currentList = sender as FrameworkElement;

            if ((currentList as ListBox) != null)
            {
                // Sets the window's DataContext as a side effect. Later code expects that parent
                // to be a TabItem.
                this.DataContext = currentList.Parent;
                isListViewSelected = true;
            }

            int defLen = ConfigurationSettings.ConfigPSDefaults.Length;
            int countCheck = 0;

            // gets set based on no. of items in List based on whether its less or greater,
            if (isListViewSelected && (currentList as ListBox).Items.Count > defLen)
                countCheck = 1;

            if (countCheck == 1)
            {
                try
                {
                    //New item
                    ConfigListItem newItem = new ConfigListItem();

                    // sets display string of newItem to entry passed in
                    newItem.DisplayString = PSSlist;
                    newItem.DisplayControl = currentList as ListBox;
                    ConfigPSListItem listPrefix = null;

                    // checking to see if sender in not null
                    if (sender != null)
                    {
                        // if data context is null or null is not TabItem
                        if (this.DataContext == null || !(this.DataContext is TabItem))
                        {
                            // Stops early when the parent is not a TabItem, because the lookups
                            // below need its ListBox content.
                            return countCheck;
                        }

                        //if listbox is selected -- then existing item is modified   
                        if ((sender as FrameworkElement) is ListBox)
                        {
                            //search for the existing Item and Check if the item value is greater than the first two letters of default settings
                            foreach (var item in (((this.DataContext as TabItem).Content as ListBox).Items))
                            {
                                //cast the listbox item selected to ConfigListItem type
                                if ((item is ConfigPSListItem) && ((PSStartWith + ((ConfigPSListItem)item).DisplayString == newItem.DisplayString)))
                                {
                                    //set the strings to the Item Selected
                                    newItem.DisplayString = ((ConfigPSListItem)item).DisplayString;
                                    listPrefix = (ConfigPSListItem)item;
                                }
                            }
                        }
                    }

                    // Bold entries are kept by clearOneButton_Config_Click.
                    newItem.PSFontWeight = "Bold";
                    newItem.PSIsEnabled = false;

                    // sets display string of newItem to entry passed in
                    newItem.DisplayString = PSSlist;
                    newItem.ConfigOptionID = PSStartWith;

                    ItemCollection sourceCollection = ((this.DataContext as TabItem).Content as ListBox).Items;
                    //check condition when clear all is clicked

                    foreach (var item in sourceCollection)
                    {
                        // An entry is matched by the display-string prefix. A second entry with
                        // the same prefix is not added, but the change prompt is flagged.
                        if ((item.ToString()).StartsWith(PSStartWith))
                        {
                            if (item.ToString() == PSSlist)
                            {
                                //item is already present 
                                return countCheck;
                            }
                            else
                            {
                                if (!this.ShowConfigChangeMsgBox)
                                {
                                    this.ShowConfigChangeMsgBox = true;
                                }

                                return countCheck;
                            }
                        }
                    }

                    //No items identified for the starting test..
                    //check if this is prefix type - to set it on top
                    if (listPrefix == null)
                    {
                        // Without a matching prefix entry, nothing more is done.
                        return countCheck;
                    }

                    if (!string.IsNullOrEmpty(PSSlist) && (!PSStartWith.Equals(PSSlist)))
                    {

                        //Since prefixes are at top of the list like "Symbols, Special Lengths, Symbol ID/AIM ID
                        //We check the differences to include in the list
                        if ((sourceCollection.Count > 0) && ((sourceCollection[0] as ConfigPSListItem).IsPrefix))
                        {
                            //if Symbols is the item that has been modified....
                            if (newItem.ConfigOptionID.Equals(this.ConfigPSDiffTabStrings[0]))
                            {
                                //if SpecialLengths comes after Symbols...
                                if (PSStartWith.Equals(this.ConfigPSDiffTabStrings[1]))
                                {
                                    sourceCollection.Add(newItem);
                                }
                                else
                                {
                                    sourceCollection.Insert(0, newItem);
                                }
                            }
                            else
                            {
                                sourceCollection.Insert(0, newItem);
                            }

                        }
                        else
                        {
                            sourceCollection.Insert(0, newItem);
                        }
                    }

                    // Requests the change prompt, which is shown elsewhere.
                    if (!this.ShowConfigChangeMsgBox)
                    {
                        this.ShowConfigChangeMsgBox = true;
                    }
                }
                catch (Exception x)
                {
                    MessageBox.Show(x.Message);
                    return countCheck;
                }
            }

            return countCheck;
        }


        /// <summary>
        /// when control value is set as per the default and hence need to be removed from the display list
        /// </summary>
        /// <param name="optionID">optionID </param>
        /// <param name="UpdateUIBack">To UpdateConfigControls or not </param>
        internal bool ConfigRemoveAllFromOutputTextTab(string optionID, bool UpdateUIBack)
        {
            try
            {
                // A null or empty ID returns false, so the PSIsEnabled branch below never runs.
                if (string.IsNullOrEmpty(optionID))
                {
                    return false;
                }

                // The result is copied to an array so the collection can be changed inside the
                // loop.
                ConfigListItem[] resetItems = !string.IsNullOrEmpty(optionID)
                ? currentViewSelectedItem.Items.Cast<ConfigListItem>().Where(i => i.ConfigOptionID.CompareTo(optionID) == 0).ToArray()
                : currentViewSelectedItem.Items.Cast<ConfigListItem>().Where(i => i.PSIsEnabled.CompareTo(true) == 0).ToArray();

                if (resetItems.Count() > 0)
                {
                    foreach (ConfigListItem resetItem in resetItems)
                    {
                        if (UpdateUIBack)
                        {
                            this.ConfigUIUpdateOnOutputListChange(resetItem);
                        }
                        else
                        {
                            currentViewSelectedItem.Items.Remove(resetItem);
                        }
                    }

                    return true;
                }
            }
            catch (Exception x)
            {
                MessageBox.Show(x.Message);
            }
            return false;
        }

        private void configOutputTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.ConfigUpdateDefPSBtns();
        }

        private void UncommonSymGroupBox_Config_Expanded(object sender, RoutedEventArgs e)
        {
            SymbolsGroupBox_Config.IsExpanded = false;
            freeTextExpander_Config.IsExpanded = false;
            KeyboardCharExpander_Config.IsExpanded = false;
        }

        private void SymbolsGroupBox_Config_Expanded(object sender, RoutedEventArgs e)
        {
            UncommonSymGroupBox_Config.IsExpanded = false;
            freeTextExpander_Config.IsExpanded = false;
            KeyboardCharExpander_Config.IsExpanded = false;
        }

        private void freeTextExpander_Config_Expanded(object sender, RoutedEventArgs e)
        {
            SymbolsGroupBox_Config.IsExpanded = false;
            UncommonSymGroupBox_Config.IsExpanded = false;
            KeyboardCharExpander_Config.IsExpanded = false;
        }

        private void KeyboardCharExpander_Config_Expanded(object sender, RoutedEventArgs e)
        {
            SymbolsGroupBox_Config.IsExpanded = false;
            freeTextExpander_Config.IsExpanded = false;
            UncommonSymGroupBox_Config.IsExpanded = false;
        }

        /// <summary>
        /// On the text-format view it removes every non-bold entry. On other views it reverts each
        /// selected entry through the UI.
        /// </summary>
        private void clearOneButton_Config_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (currentViewSelectedItem.Items[0].Equals(configOutputTextFormat))
                {
                    //remove only the dependency items that are having a valid items
                    //ie. take out the items that dont have configurations set and not to remove its prefix
                    ConfigPSListItem[] PrefixItems = configLstOutputTextFormat.Items.Cast<ConfigPSListItem>().Where(i => ( (i.PSFontWeight != "Bold") && ((i.IsPrefix == true) || (i.IsPrefix == false)))).ToList().ToArray();
                    foreach (ConfigPSListItem PrefixItem in PrefixItems)
                    {
                        configLstOutputTextFormat.Items.Remove(PrefixItem);
                    }

                    return;
                }

                //send a copy as the output list is actually changed with UIUpdateOnOutputListChange method
                List<ConfigListItem> removeItems = selectedItems.Cast<ConfigListItem>().ToList();

                if (removeItems.Count() > 0)
                {
                    // DisplayDefault is off while reverting so the reverted controls are not
                    // re-added. It is set back to true afterwards, not to its earlier value, and
                    // an exception leaves it false.
                    this.DisplayDefault = false;
                    foreach (ConfigListItem sItem in removeItems)
                    {
                        this.ConfigUIUpdateOnOutputListChange(sItem);
                    }

                    this.DisplayDefault = true;
                }
            }
            catch (Exception x)
            {
                MessageBox.Show(x.Message);
            }
        }
        
    }
}
