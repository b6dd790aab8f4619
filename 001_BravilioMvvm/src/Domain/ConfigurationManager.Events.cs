using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Collections.Specialized;
using System.Windows.Controls;

using Bravilio.Mvvm.Configuration;



using ResourceLibrary.Brand;

namespace Bravilio.Mvvm.Domain {
    public partial class ConfigurationManager : Window {

        /// <summary>
        /// currentViewSelectedItem_CollectionChanged - update the configuration buttons
        /// when the current view changes.
        /// 
        /// if GetConfigFromReaderInProgress is true, this event is the result of us loading
        /// the device values into the Config UI. In this case, don't
        /// change the button properties because GetConfigFromReaderInProgress
        /// is true and we will set those properties when done.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void currentViewSelectedItem_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            // While values are being loaded from the reader, button states are left alone and set
            // once loading completes.
            if(GetConfigFromReaderInProgress == false) {  
                UpdateConfigurationButtons();
            }
        }

        /// <summary>
        /// configLstOutputTextFormat_CollectionChanged - set the strings to file difference
        /// tab with the code display output list.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void configLstOutputTextFormat_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            UpdatePSListToDifferenceTab();
        }//configLstOutputTextFormat_CollectionChanged


        private void UpdatePSListToDifferenceTab() {
            // Since atleast one more item in PS items, sending FS item to diff tab.
            string strPSDiffList = ConfigPSDiffTabStrings[0];
            // Bold items are section headers and are skipped. Prefix and suffix items are
            // collected into separate strings, each starting with its tab key.
            foreach(ConfigPSListItem item in configLstOutputTextFormat.Items.Cast<ConfigPSListItem>().Where(i => { return i.PSFontWeight != "Bold" && i.IsPrefix; }).ToList()) {
                strPSDiffList += item.DisplayString;
            }
            // Both the prefix and suffix entries are rewritten on every list change, even when
            // only one section changed.
            ConfigAddToDifferencesFromDefaultTab(null, ConfigPSDiffTabStrings[0], strPSDiffList);
            strPSDiffList = ConfigPSDiffTabStrings[1];
            foreach(ConfigPSListItem item in configLstOutputTextFormat.Items.Cast<ConfigPSListItem>().Where(i => { return i.PSFontWeight != "Bold" && !i.IsPrefix; }).ToList()) {
                strPSDiffList += item.DisplayString;
            }
            ConfigAddToDifferencesFromDefaultTab(null, ConfigPSDiffTabStrings[1], strPSDiffList);
        }//UpdatePSListToDifferenceTab()

        /// <summary>
        /// configLstOutputTextFormat_SelectionChanged - when the list item is selected,
        /// enable or disable the up and down arrows.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void configLstOutputTextFormat_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            ConfigPSListItem selectedConfigPSListItem = (ConfigPSListItem)configLstOutputTextFormat.SelectedItem;
            if(selectedConfigPSListItem == null) {
                return;
            }
            // The header rows only record which section is active. They do not change the arrow
            // buttons.
            if(selectedConfigPSListItem.DisplayString == ResourceLibrary.LocalResources.MainWindowRes.ConfigOutputTextTabPrefix) {
                PrefixSelected = true;
                return;
            }
            //Disallow selection of Decoded data
            if(selectedConfigPSListItem.DisplayString == ResourceLibrary.LocalResources.MainWindowRes.ConfigOutputTextTabDecodeData) {
                // Decoded data cannot be selected, so the previous selection is restored. On a
                // first selection there is nothing to restore and the item stays selected.
                if((e.RemovedItems.Count > 0)) {
                    configLstOutputTextFormat.SelectedItem = e.RemovedItems[0];
                }
                return;
            }
            if(selectedConfigPSListItem.DisplayString == ResourceLibrary.LocalResources.MainWindowRes.ConfigOutputTextTabSuffix) {
                PrefixSelected = false;
                return;
            }

            PrefixSelected = selectedConfigPSListItem.IsPrefix;

            // Headers and reset/delete items cannot be moved, so both arrows are disabled for
            // them.
            bool selected = ((selectedConfigPSListItem.IsResetOrDel || (selectedConfigPSListItem.PSFontWeight == "Bold")) ? false : true);
            moveUpButton_Config.IsEnabled = selected;
            moveDownButton_Config.IsEnabled = selected;
        }//configLstOutputTextFormat_SelectionChanged

        /// <summary>
        /// UpdateConfigurationButtons - update the button state based on the selected
        /// device, the loaded configuration and the output list.
        /// </summary>
        private void UpdateConfigurationButtons() {
            List<ConfigPSListItem> FinalConfigOutputList = configLstOutputTextFormat.Items.Cast<ConfigPSListItem>().Where(i => { return i.PSFontWeight != "Bold"; }).ToList();

            bool enableDLConfigToBGen = false;
            //Enable Download to Device Button if the device model is selected from connected gateway and not XML to Default.
            //if the currently selected XML file controls are loaded, then check if the selected
            //control content is the same as the current model selected in the main screen.
            if((_configXMLFileCtrls != null) && (_configXMLFileCtrlSelIndex >= 0) && (_configXMLFileCtrls.Count >= _configXMLFileCtrlSelIndex) && (_CodeDevice.Count > 0)) {
                // Download is allowed only when the chosen configuration control's content matches
                // the selected device's model name.
                enableDLConfigToBGen = _configXMLFileCtrls[_configXMLFileCtrlSelIndex].Content.Equals(_CodeDevice[SelectedIndex].ModelName);
            }

            //If the device from gateway is not supported by this UI configuration,
            //do not allow Configuration XML, and/or Download to the selected Gateway.
            SupportConfigXMLFound = IsSupportConfigXMLFound(false, CurrentDeviceSingleton.Single.ModelName);
            // Reading from the reader needs a supported configuration, a Ready device and no read
            // already in progress.
            ConfigGetStngsFromReader.IsEnabled = SupportConfigXMLFound
                        && (_CodeDevice[SelectedIndex].DeviceStatus == DeviceStatusOptions.Ready) &&
                        GetConfigFromReaderInProgress == false;

            // Reset needs both the read conditions and a model match.
            ConfigResetDefaults.IsEnabled = (ConfigGetStngsFromReader.IsEnabled && enableDLConfigToBGen);
            // Sending is possible once there is any setting or any non-header prefix/suffix item.
            // Sending to the reader also needs the reset conditions.
            if(currentViewSelectedItem.Items.Count > 0 || FinalConfigOutputList.Count > 0) {
                ConfigSendStngsToBarcodeGen.IsEnabled = true;
                if(enableDLConfigToBGen && ConfigGetStngsFromReader.IsEnabled) {
                    ConfigSendStngsToReader.IsEnabled = true;
                }
                else {
                    ConfigSendStngsToReader.IsEnabled = false;
                }
            }
            else {
                ConfigSendStngsToBarcodeGen.IsEnabled = false;
                ConfigSendStngsToReader.IsEnabled = false;
            }

            // The arrows are enabled only when a movable item exists. SelectionChanged then
            // narrows this per item.
            bool moveSource = FinalConfigOutputList.Count > 0;
            moveUpButton_Config.IsEnabled = moveSource;
            moveDownButton_Config.IsEnabled = moveSource;
        }//UpdateConfigurationButtons

        /// <summary>
        /// ConfigResetDefaults_Click - Send the event to the reader to reset the defaults.
        /// </summary>
        private void ConfigResetDefaults_Click(object sender, RoutedEventArgs e) {
            // The reset command is sent only to a device whose exact runtime type is CodeDevice,
            // not a subclass.
            if((_CodeDevice.Count > 0) && (GetConfigFromReaderInProgress == false) && (_CodeDevice[SelectedIndex].GetType() == typeof(CodeDevice))) {
                if(Lock82XReaderNotFunctionalInfoMessage(_CodeDevice[SelectedIndex], ResourceLibrary.Brand.Properties.Resources.WindowTitle)) { return; }//User was warned that Operation is not functional
                ((CodeDevice)_CodeDevice[SelectedIndex]).TerminalSendData("CFR");
            }
        }//ConfigResetDefaults_Click

        /// <summary>
        /// User Warning dialog when attempting 82X Operation on Locked reader
        /// </summary>
        /// <param name="device"></param>
        /// <param name="msgPrefix"></param>
        /// <returns>true if was Machine 82x and locked </returns>
        private bool Lock82XReaderNotFunctionalInfoMessage(CodeDevice device, String msgPrefix) {
            // Returns true only after the warning is shown for a locked reader. Callers use true
            // to abort the operation.
            if(device == null) { return false; }//Not and option 
            if(!device.IsDevice82XLocked) { return false; }//Not Locked

            //Inform on not functional operations
            MessageBox.Show(
                    String.Format(ResourceLibrary.LocalResources.MainWindowRes.LockedOperationNotFunctionalInfo, ResourceLibrary.LocalResources.MainWindowRes.ConfigurationTab),
                    ResourceLibrary.Brand.Properties.Resources.WindowTitle,
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);

            return true;//Lock Operation warning
        }//Lock82XReaderNotFunctionalInfoMessage


        #region Arrow_Config_Buttons

        /// <summary>
        /// Click event for Add Reset Button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddReset_Config_Click(object sender, RoutedEventArgs e) {
            ConfigAddResetConfig();
        }//AddReset_Config_Click

        /// <summary>
        /// ConfigAddResetConfig - Add reset item to the current view.
        /// </summary>
        private void ConfigAddResetConfig() {
            try {
                int startPos = 0;
                // Only the first three items are checked. A reset item further down is not
                // detected, and another one is inserted.
                for(int i = 0; (i < currentViewSelectedItem.Items.Count) && (i < 3); i++) {

                    string configOptionID = ((ConfigurationManager.ConfigListItem)currentViewSelectedItem.Items[i]).ConfigOptionID;

                    // A reset item already near the top means there is nothing to add.
                    if(configOptionID.Equals("ResetDefaults")) { return; }
                    else if(configOptionID.Equals(ConfigPSDiffTabStrings[0]) || configOptionID.Equals(ConfigPSDiffTabStrings[1])) {
                        // The reset item is inserted right after any prefix/suffix difference
                        // entry in the first three positions, so those entries stay ahead of it.
                        startPos = i + 1;
                    }
                }
                ConfigurationManager.ConfigListItem resetConfigItem = new ConfigurationManager.ConfigListItem();
                resetConfigItem.DisplayString = ResourceLibrary.LocalResources.MainWindowRes.ConfigurationResetBtnTabText;
                resetConfigItem.ConfigOptionID = "ResetDefaults";
                // With no prefix/suffix entries, startPos stays 0 and the reset item goes first.
                currentViewSelectedItem.Items.Insert(startPos, resetConfigItem);
            } catch(Exception excep) {// created a new exception so we can know what method there was a problem.
                MessageBox.Show(excep.Message + "\n\r" + "There was a problem in the configuration's method ConfigAddResetConfig.");
            }
        }//ConfigAddResetConfig

        /// <summary>
        /// moveUpButton_Config_Click - move the current selection to the previous
        /// position of the list.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void moveUpButton_Config_Click(object sender, RoutedEventArgs e) {
            try {
                //if the selected PSlist is "Both" dont allow for move up
                if(((ConfigPSListItem)configLstOutputTextFormat.SelectedItem).PSFontWeight == "Bold") {
                    return;
                }
                //Position 0 reserved for <Title> headers code
                if(configLstOutputTextFormat.SelectedIndex > 1) {//Position 1="Difference from Device Defaults" <Title>
                    //Move Index-2 below the selected index so that heading shoud be >=2.
                    ConfigPSListItem SelectedIndexItem = (ConfigPSListItem)configLstOutputTextFormat.Items[configLstOutputTextFormat.SelectedIndex - 1];
                    // The item directly above is the bold suffix header, so the item jumps over it
                    // into the prefix section and becomes a prefix.
                    if(SelectedIndexItem.DisplayString == ConfigurationSettings.ConfigPSDefaults[2] && SelectedIndexItem.PSFontWeight == "Bold") {
                        moveItemsUpAndDown(configLstOutputTextFormat, true, 2);
                        ((ConfigPSListItem)configLstOutputTextFormat.SelectedItem).IsPrefix = true;
                        // Crossing into the prefix section may leave delete/reset items that no
                        // longer fit, so they are checked once the item is marked as a prefix.
                        ConfigCheckNRemoveDelResetItems(true);
                    }
                    else {
                        moveItemsUpAndDown(configLstOutputTextFormat, true, 1);
                    }
                }
            } catch(Exception ex) {// created a new exception so we can know what method there was a problem.
                MessageBox.Show(ex.Message + "moveUpButton_Config_Click");
            }
        }//moveUpButton_Config_Click

        /// <summary>
        /// moveDownButton_Config_Click - move the current selection down the list
        /// one position.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void moveDownButton_Config_Click(object sender, RoutedEventArgs e) {
            try {
                //if the selected PSlist is "Both" dont allow for move down
                if(((ConfigPSListItem)configLstOutputTextFormat.SelectedItem).PSFontWeight == "Bold") {
                    return;
                }
                //if the item is Suffix heading or last item, disallow 
                //if adding resets / del in PS tabs.
                if(configLstOutputTextFormat.SelectedIndex < configLstOutputTextFormat.Items.Count - 1) {
                    ConfigPSListItem SelectedIndexItem = (ConfigPSListItem)configLstOutputTextFormat.Items[configLstOutputTextFormat.SelectedIndex + 1];
                    // The item directly below is the bold suffix header, so the item jumps over it
                    // into the suffix section and is marked as a suffix.
                    if(SelectedIndexItem.DisplayString == ConfigurationSettings.ConfigPSDefaults[1] && SelectedIndexItem.PSFontWeight == "Bold") {
                        moveItemsUpAndDown(configLstOutputTextFormat, false, 2);
                        ((ConfigPSListItem)configLstOutputTextFormat.SelectedItem).IsPrefix = false;
                        ConfigCheckNRemoveDelResetItems(false);
                    }
                    else {
                        moveItemsUpAndDown(configLstOutputTextFormat, false, 1);
                    }
                }
            } catch(Exception ex) {// created a new exception so we can know what method there was a problem.
                MessageBox.Show(ex.Message + "moveDownButton_Config_Click");
            }
        }//moveDownButton_Config_Click

        /// <summary>
        /// Method which moves the list box items up and down based on the parameter value
        /// </summary>
        /// <param name="lstBox"></param>
        /// <param name="operationUP"></param>
        private void moveItemsUpAndDown(ListBox lstBox, bool operationUP, int noOfPos) {
            try {
                int newIndex = lstBox.SelectedIndex;
                // Up moves need index > 0 and down moves need an index below the last. noOfPos
                // itself is not range-checked here, so callers must keep the target index inside
                // the list.
                if((operationUP && newIndex > 0 /*the rule is not to allow to move up to echo prefix 0th position*/)
                        || (!operationUP && newIndex < lstBox.Items.Count - 1)) {
                    object selectedItem = lstBox.SelectedItem;
                    // The item is removed before the insert index is computed, so newIndex refers
                    // to the shortened list.
                    lstBox.Items.RemoveAt(newIndex);

                    // A move of 2 steps over a bold header. For example, an item at 5 below a
                    // header at 4 lands at 3, above the header.
                    if(operationUP) { newIndex -= noOfPos; }
                    else { newIndex += noOfPos; }

                    lstBox.Items.Insert(newIndex, selectedItem);
                    // Reselecting the moved item raises SelectionChanged, which refreshes
                    // PrefixSelected and the arrow buttons.
                    lstBox.SelectedIndex = newIndex;
                    lstBox.ScrollIntoView(selectedItem);
                }
            } catch(Exception excep) {
                MessageBox.Show(excep.Message);
            }
        }//moveItemsUpAndDown
        #endregion Arrow_Config_Buttons


        /// <summary>
        /// Returns a list of the register values that have been changed by the user.
        /// </summary>
        /// <returns></returns>
        public List<KeyValuePair<int, RegValues>> GetModifiedRegisterSettings(out bool recallDefaults, ref List<SettingValue> lstAddStngs) {
            // Collects (address, value/command) pairs for every setting in the current view, and
            // appends extra profile values to lstAddStngs. lstAddStngs is extended, not replaced,
            // so the caller's existing entries stay.
            List<KeyValuePair<int, RegValues>> mods = new List<KeyValuePair<int, RegValues>>();
            recallDefaults = false;
            try {

                //change tags to text
                foreach(ConfigurationManager.ConfigListItem cfgItem in currentViewSelectedItem.Items) {
                    if((cfgItem.DisplayControl != null)) {
                        foreach(ConfigurationManager.Setting tag in (List<ConfigurationManager.Setting>)cfgItem.DisplayControl.DataContext) {

                            foreach(SettingAddrNValues reg in _configCurrDisplaySettings[tag.OptionID].Stngs) {
                                // Addresses are stored as hex text, e.g. "2D" -> 45. A non-hex
                                // address throws and stops collecting, and the list gathered so
                                // far is returned.
                                int nAddress = Int32.Parse(reg.Address, System.Globalization.NumberStyles.HexNumber);
                                String strValue = null;
                                String strCommand = null;

                                //check is this is a value field
                                if(reg.ValueType.CompareTo(ConfigSettingsValueType.value.ToString()) == 0) {
                                    // Find returns null when the entry is missing, so each
                                    // valueType needs its named entry ("value", "bitValue",
                                    // "commandChar"). Without it, .Value throws and the catch
                                    // below ends the whole scan.
                                    strValue = reg.Values.Find((SettingValue x) => { return (x.Name == "value"); }).Value;
                                }
                                if(reg.ValueType.CompareTo(ConfigSettingsValueType.bitCommand.ToString()) == 0) {
                                    strValue = reg.Values.Find((SettingValue x) => { return (x.Name == "bitValue"); }).Value;

                                    //Use the on/off command of the check state if present, otherwise the stored command character
                                    SettingValue checkValue = reg.Values.Find((SettingValue x) => { return (x.Name == "value"); });
                                    if(checkValue != null) {
                                        // A check state of "0" selects "Q" and any other value
                                        // selects "O". The stored commandChar is used only when
                                        // there is no "value" entry.
                                        strCommand = (checkValue.Value == "0" ? "Q" : "O");
                                    }
                                    else {
                                        strCommand = reg.Values.Find((SettingValue x) => { return (x.Name == "commandChar"); }).Value;
                                    }
                                }
                                if(reg.ValueType.CompareTo(ConfigSettingsValueType.bitRange.ToString()) == 0) {
                                    // Value used to create checkbox settings. Value "2":0b00:[Left Justify]; Value "4":0b01:[Right Justify]; Value "8":0b10:[Center Justify]
                                    // Where the hex value is two times the actual value.
                                    // ie. the value should be Left Justify which is 0b00 (two bit value).
                                    // Calc: the hex value (2) conv to decimal equals 2. dec 2 divide by 2 = 1.
                                    // one equals the value 0b00 for left processing.
                                    // Calc: the hex value (4) conv to decimal equals 4. dec 4 divide by 2 = 2.
                                    // two equals the value of 0b01 for right processing.
                                    // Calc: the hex value (8) conv to decimal equals 8. dec 8 divide by 2 = 4.
                                    // four equals the value of 0b10 for center processing.                                

                                    strValue = (Int32.Parse(reg.Values.Find((SettingValue x) => { return (x.Name == "value"); }).Value) * 2).ToString("X");
                                    // bitRange registers are always sent with the "O" command,
                                    // whatever value is chosen.
                                    strCommand = "O";
                                }
                                // One entry is added per register, so several registers of one
                                // setting each give their own address/value pair.
                                mods.Add(new KeyValuePair<int, RegValues>(nAddress, new RegValues(strValue, strCommand)));
                            }

                            //Send counter strings as additional values
                            if(cfgItem.ConfigOptionID == "oOnCounterMode" || cfgItem.ConfigOptionID == "oOffCounterMode") {
                                SettingValue counterProfile = new SettingValue("CounterCmd", "$%F2");//Profile switch for Counter strings
                                if(!lstAddStngs.Exists((ItemVal) => { return ItemVal.Name == "CounterCmd"; })) {
                                    lstAddStngs.Add(counterProfile);
                                }
                            }
                            // Additional values are appended without a duplicate check, so the
                            // same value can appear more than once in lstAddStngs.
                            foreach(SettingValue reg in tag.AdditionalValues) {//Get all additional profile values
                                lstAddStngs.Add(reg);
                            }
                        }//foreach (ConfigurationManager.Setting tag in (List<ConfigurationManager.Setting>)cfgItem.DisplayControl.DataContext)

                    }
                    else if(cfgItem.ConfigOptionID.Equals("ResetDefaults")) {
                        recallDefaults = true;
                    }
                }//foreach (ConfigurationManager.ConfigListItem cfgItem in currentViewSelectedItem.Items)){
            } catch(Exception exp) {
                // On failure the partial list is still returned, and recallDefaults keeps whatever
                // it had reached.
                MessageBox.Show(exp.Message);
            }
            return mods;
        }//GetModifiedRegisterSettings

        /// <summary>
        /// Processing CR-82XX Change Configuration 
        /// </summary>
        /// <param name="sender">Perform Configuration Button</param>
        /// <param name="e"></param>
        private async void ConfigSendStngsToReader_Click(object sender, RoutedEventArgs e) {
            // A locked reader aborts the operation before the user is asked to confirm.
            if(Lock82XReaderNotFunctionalInfoMessage(_CodeDevice[SelectedIndex], ResourceLibrary.Brand.Properties.Resources.WindowTitle)) { return; }//User was warned that Operation is not functional

            if(MessageBox.Show(ResourceLibrary.LocalResources.MainWindowRes.ConfigurationDownloadConfirmMsg
                                    , ResourceLibrary.LocalResources.MainWindowRes.ConfigurationDownloadConfirmCaption, MessageBoxButton.YesNo, MessageBoxImage.Question)
                    == MessageBoxResult.No) { return; }

            bool isReloadFactoryDefaults = false;
            List<SettingValue> lstSv = new List<SettingValue>();//additional values .CRCCS file

            // The flag is set before UpdateConfigurationButtons, so the buttons reflect the
            // download in progress. It is cleared again after the download completes.
            _interfaceActionsIsDownloadingConfiguration = true;
            if(_interfaceActionsIsDownloadingConfiguration) {
                UpdateConfigurationButtons();

                List<KeyValuePair<string, RegValues>> stngMods = GetModifiedMnemonicSettings(out isReloadFactoryDefaults, ref lstSv);
                // Every send reuses one fixed temporary path, so each send overwrites the file
                // from the last one.
                String configTempFile = Path.GetTempPath() + "configsettingsTemp.crccs";
                CrbFile.SaveConfigurationCR82000(configTempFile, stngMods, lstSv, GetPrefixList(), GetSuffixList(), _CodeDevice[SelectedIndex].ModelName, isReloadFactoryDefaults);

                await DownloadFile_8200crccs((CodeDevice)_CodeDevice[SelectedIndex], configTempFile);

                // The file is deleted only after the awaited download returns. If the download
                // throws, the file and the flag stay as they are.
                File.Delete(configTempFile);
                AppStateLabel.Text = ResourceLibrary.LocalResources.MainWindowRes.StatusSendConfigSuccess;
                _interfaceActionsIsDownloadingConfiguration = false;
                UpdateConfigurationButtons();
            }
        }//ConfigSendStngsToReader_Click

        /// <summary>
        /// OnDeviceExceptionOperation - handle the Operation Aborted method that
        /// gets invoked when there was an exception processing the encoded image.
        /// 
        /// Displays the error message and exception information.
        /// </summary>
        /// <param name="param"></param>
        private void OnDeviceExceptionOperation(object[] param) {
            // Expects param as [caption, message, exception], in that order.
            string strCaption = (string)param[0];
            string strMessage = (string)param[1];
            Exception exception = (Exception)param[2];

            //now show dialog
            WpfDialogService adErrorDialogService = new WpfDialogService(strCaption, strMessage, exception.Message, ButtonType.Ok);
            adErrorDialogService.Show();
        }//OnDeviceExceptionOperation


        /// <summary>
        /// ConfigSendStngsToBarcodeGen_Click - User control button for writing
        /// the crccs file.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConfigSendStngsToBarcodeGen_Click(object sender, RoutedEventArgs e) {
            try {
                bool isPromptCurrent = false;
                // Without a chosen save location the file is written to the temporary path and
                // deleted straight after, and the model stays "cr8000".
                string configTempFile = Path.GetTempPath() + "ConfigSettings" + ".crccs";
                String strModel = "cr8000";
                if(MessageBoxResult.Yes == MessageBox.Show(ResourceLibrary.LocalResources.MainWindowRes.DLToBarcodeSaveCurrentConfiguration
                                                                        , ResourceLibrary.Brand.Properties.Resources.WindowTitle
                                                                        , MessageBoxButton.YesNo, MessageBoxImage.Question)) {
                    Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
                    dlg.Filter = ResourceLibrary.LocalResources.MainWindowRes.ConfigurationFileFilter8200;
                    dlg.OverwritePrompt = true;
                    dlg.Title = ResourceLibrary.LocalResources.MainWindowRes.SaveConfigTitle;

                    if(dlg.ShowDialog() == true) {

                        // The model name is taken from the device only when a device is selected.
                        if(SelectedIndex >= 0) {
                            strModel = _CodeDevice[SelectedIndex].ModelName;
                        }
                        configTempFile = dlg.FileName;
                        isPromptCurrent = true;
                    }
                }
                bool isReloadFactoryDefaults = false;
                List<SettingValue> lstSv = new List<SettingValue>();//additional values .CRCCS file
                List<KeyValuePair<string, RegValues>> stngMods = GetModifiedMnemonicSettings(out isReloadFactoryDefaults, ref lstSv);
                CrbFile.SaveConfigurationCR82000(configTempFile, stngMods, lstSv, GetPrefixList(), GetSuffixList(), strModel, isReloadFactoryDefaults);

                if(!isPromptCurrent) {
                    File.Delete(configTempFile);
                }

            } catch(Exception exp) {
                MessageBox.Show(exp.Message);
            }
        }//ConfigSendStngsToBarcodeGen_Click


        internal void LoadConfigurationFile() {
            try {
                // Items in the current view are only replaced when the user agrees; an empty view
                // loads at once.
                if(CheckForConfigurationItemChanges() && MessageBoxResult.No == MessageBox.Show(ResourceLibrary.LocalResources.MainWindowRes.ConfigTabUnsavedSettings, ResourceLibrary.Brand.Properties.Resources.WindowTitle, MessageBoxButton.YesNo, MessageBoxImage.Question)) { return; }
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                dlg.Filter = ResourceLibrary.LocalResources.MainWindowRes.ConfigurationFileFilter8200;
                dlg.CheckFileExists = true;
                dlg.Title = "Load Configuration Dialog";


                if(dlg.ShowDialog() == true) {

                    // reset previous data
                    IsXMLCurrentDefault = true;
                    DisplayDefault = false;
                    ConfigRemoveAllFromOutputTextTab(null, true);
                    DisplayDefault = true;
                    ConfigClearPSListBoxItems(ConfigPSState.Both);
                    _configXMLDefaultControls.Clear();
                    _fileSettings.Clear();
                    _fileSettings8200.Clear();
                    _copyOffileSettings.Clear();
                    _fileCommandQDiffStngs.Clear();

                    //Read 82XX file
                    CrbFileInfo fi8200 = CrbFile.Load8200(dlg.FileName);
                    IsCurrConfigFileStngs = true;
                    // Values are copied key by key, so file keys overwrite and the cleared
                    // dictionary takes only this file's settings.
                    foreach(string key in fi8200.Settings8200.Keys) {
                        _fileSettings8200[key] = fi8200.Settings8200[key];
                    }

                    //update the UI
                    ConfigUpdateUI8200();

                    //Check and update Original Prefix/Suffix to new Prefix/Suffix user interface format
                    //Read Prefix/Suffix
                    if(_fileSettings8200.ContainsKey("CDOP_PX")) {
                        ConfigPrefixSuffix8200(_fileSettings8200["CDOP_PX"], true);//Update PS UI (phase 0.1)
                    }
                    if(_fileSettings8200.ContainsKey("CDOP_SX")) {
                        ConfigPrefixSuffix8200(_fileSettings8200["CDOP_SX"], false);//Update PS UI (phase 0.1)
                    }
                }//if (dlg.ShowDialog() == true){
            } catch(Exception exp) {
                MessageBox.Show(exp.Message);
            }
        }//LoadConfigurationFile

        /// <summary>
        /// IsConfigCommandQDiffer - to find command type q for bit on off setting 
        /// if Q is exists command has to be used instead of value to save as Prefix\Suffix
        /// </summary>
        private bool IsConfigCommandQDiffer(int address, string bitValue) {
            // True only when the address has a stored Q-command value equal to bitValue. Otherwise
            // the O command applies.
            if(_fileCommandQDiffStngs.ContainsKey(address) && _fileCommandQDiffStngs[address] == bitValue) { return true; } //command Q exists 
            return false;//default O bit on off command value
        }//IsConfigCommandQDiffer

        /// <summary>
        ///ConfigUpdateCurrDicSettings - Refresh _configCurrDisplaySettings with the new fileSettings
        /// Emmeded a CRCCS file or user selcetd Load file.
        ///</summary>
        ///<param name="fileSettings">Key = settings address, Value = value</param>
        public void ConfigUpdateCurrDicSettings(Dictionary<int, string> fileSettings) {
            try {
                foreach(ConfigurationManager.CurrentControlSetting cs in _configCurrDisplaySettings.Values) {
                    foreach(SettingAddrNValues st in cs.Stngs) {
                        int key = Int32.Parse(st.Address, System.Globalization.NumberStyles.HexNumber);

                        if(fileSettings.ContainsKey(key)) {
                            if(st.ValueType.CompareTo(ConfigSettingsValueType.bitCommand.ToString()) == 0) {
                                // bitCommand registers store the file value in bitValue. Others
                                // use "value", or "defaultValue" when there is no "value" entry.
                                st.Values.Find((SettingValue x) => { return (x.Name == "bitValue"); }).Value = fileSettings[key];
                            } else {
                                SettingValue v = st.Values.Find((SettingValue x) => { return (x.Name == "value"); });
                                if(v != null) {
                                    v.Value = fileSettings[key];
                                } else {
                                    st.Values.Find((SettingValue x) => { return (x.Name == "defaultValue"); }).Value = fileSettings[key];
                                }
                            }
                        }
                    }//foreach (SettingAddrNValues st in cs.Stngs)
                }//foreach (ConfigurationManager.CurrentControlSetting cs in _configCurrDisplaySettings.Values)
            } catch(Exception ex) {
                MessageBox.Show(ex.Message);
            }
        }//ConfigUpdateCurrDicSettings


        /// <summary>
        /// CheckForConfigurationItemChanges - check for the number of items changed
        /// in the code display output list.
        /// </summary>
        /// <returns></returns>
        private bool CheckForConfigurationItemChanges() {
            // True only when both lists are non-empty.
            if((from ConfigPSListItem item in configLstOutputTextFormat.Items.Cast<ConfigPSListItem>()
                where item.PSFontWeight != "Bold"
                select item).ToList().Count > 0
                &&
                currentViewSelectedItem.Items.Count > 0) {
                return true;
            }
            return false;
        }//CheckForConfigurationItemChanges


        /// <summary>
        /// Method to evaluate the key press event of text box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void freeTextBox_Config_KeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
            // Return adds the text as one free-text item and clears the box. Empty text is
            // ignored.
            if(e.Key == System.Windows.Input.Key.Return && freeTextBox_Config.Text.Length > 0) {//Recognized a new free text
                UpdateOutputFormatListBox(AddConfigFreeTexField(freeTextBox_Config.Text));
                freeTextBox_Config.Text = "";
            }
        }//freeTextBox_Config_KeyDown


        #region DisplayOnly Code
        //-------------------Display code ------------------
        private bool addPSItem(List<string> psString, bool split, bool isPrefix) {
            bool retFlag = true;
            foreach(string psStr in psString) {
                String loopSymbol = "%04";
                if(!split) {
                    ConfigAddPSToOutputLstBox(AddConfigValuePSItem(Uri.UnescapeDataString(psStr)), isPrefix);
                } else {
                    string prefixSuffix = psStr;
                    // The marker is collapsed to "/" so that each key starts with a slash.
                    prefixSuffix = prefixSuffix.Replace("%01X%1ean//", "/");
                    while(!string.IsNullOrEmpty(prefixSuffix)) {
                        string key = string.Empty;
                        string nextKey = string.Empty;
                        // A key runs from its leading "/" (or "%2F") to the loop symbol, the next
                        // '%' or the next '/', whichever applies first.
                        if(prefixSuffix.StartsWith("/") || prefixSuffix.StartsWith("%2F", StringComparison.CurrentCultureIgnoreCase)) {
                            int nextIndex = 0, posSymbol = prefixSuffix.IndexOf(loopSymbol, 1), posPercent = prefixSuffix.IndexOf('%', 1), posFwSlash = prefixSuffix.IndexOf('/', 1);
                            // A missing loop symbol only flags the result as false. Parsing
                            // continues.
                            if(posSymbol < 0) {
                                retFlag = false;
                            }
                            // The '%' that opens the loop symbol is not a key boundary, so the
                            // search skips past it.
                            if(posPercent == posSymbol) {//Ignore loop symbol
                                posPercent = prefixSuffix.IndexOf('%', posSymbol + 1);
                            }
                            //check miniumm index
                            if(posPercent < 0 && posFwSlash > 0) {
                                nextIndex = posFwSlash;
                            } else if(posPercent > 0 && posFwSlash < 0) {
                                nextIndex = posPercent;
                            } else {
                                nextIndex = posPercent < posFwSlash ? posPercent : posFwSlash;
                            }

                            if(prefixSuffix.StartsWith("%2F", StringComparison.CurrentCultureIgnoreCase)) {
                                // A lone "%2F" followed directly by the next key is a literal
                                // slash character.
                                if(nextIndex == 3) {//Found single "%2F" so convert that to "/" and continue
                                    ConfigAddPSToOutputLstBox(AddConfigPSItem("/"), isPrefix);
                                    prefixSuffix = prefixSuffix.Substring(3);
                                    continue;
                                }
                                //consecutive "%2F%2F" and so on so replace single "%2F" with "/" and continue search
                                prefixSuffix = "/" + prefixSuffix.Substring(3);
                                posSymbol = prefixSuffix.IndexOf(loopSymbol, 1);
                                nextIndex = prefixSuffix.IndexOf('%', posSymbol + 1);
                            }
                            if(posSymbol > 0) {
                                key = prefixSuffix.Substring(0, posSymbol);
                            } else if(nextIndex > 0) {
                                key = prefixSuffix.Substring(0, nextIndex);
                            } else { retFlag = false; }

                            //Un-recognized PS key so update PS string
                            if(string.IsNullOrEmpty(key)) {
                                key = prefixSuffix;
                            }
                            // An unknown key adds nothing and is skipped, so parsing moves on to
                            // the next key.
                            nextKey = DLUtility.GetKey(_dicConfigPS, key);
                            if(!string.IsNullOrEmpty(nextKey)) {
                                ConfigAddPSToOutputLstBox(AddConfigPSItem(nextKey), isPrefix);
                                if(posSymbol > 0) {
                                    // After the loop symbol, the parse continues past its full
                                    // length.
                                    prefixSuffix = prefixSuffix.Substring(posSymbol + loopSymbol.Length);
                                } else if(nextIndex > 0) {
                                    prefixSuffix = prefixSuffix.Substring(nextIndex);
                                } else {
                                    prefixSuffix = prefixSuffix.Substring(key.Length);
                                }
                            } else {
                                prefixSuffix = prefixSuffix.Substring(posSymbol > 0 ? posSymbol + loopSymbol.Length : key.Length);
                            }
                        }//else possible char items.
                        else if(prefixSuffix.StartsWith("%")) {
                            // A "%XX" code: values 0 to 32 and 127 are control keys looked up by
                            // their hex text.
                            key = prefixSuffix.Substring(1, 2);
                            if((Int32.Parse(key, System.Globalization.NumberStyles.HexNumber) >= 0
                               && (Int32.Parse(key, System.Globalization.NumberStyles.HexNumber) <= 32)
                               || (Int32.Parse(key, System.Globalization.NumberStyles.HexNumber) == 127))) {
                                nextKey = DLUtility.GetKey(_dicConfigPS, key);

                                if(!string.IsNullOrEmpty(nextKey)) {
                                    ConfigAddPSToOutputLstBox(AddConfigPSItem(nextKey), isPrefix);
                                    prefixSuffix = prefixSuffix.Substring(3);
                                } else {
                                    prefixSuffix = prefixSuffix.Substring(3);
                                }

                            } else {//possible escape char so update hex to char
                                // Other codes are unescaped, the first character is added, and the
                                // rest is re-escaped for the next pass.
                                string escapeChar = Uri.UnescapeDataString(prefixSuffix);
                                ConfigAddPSToOutputLstBox(AddConfigPSItem(escapeChar.Substring(0, 1)), isPrefix);
                                prefixSuffix = Uri.EscapeDataString(escapeChar.Substring(1));//update escape char to hex format string
                            }
                        } else {
                            // Plain characters are added one at a time.
                            ConfigAddPSToOutputLstBox(AddConfigPSItem(prefixSuffix.Substring(0, 1)), isPrefix);
                            prefixSuffix = prefixSuffix.Substring(1);
                        }
                    }//while (!string.IsNullOrEmpty(prefixSuffix)) 
                }
            }//foreach (string psStr in psString)
            return retFlag;
        }//addPSItem


        private string ConfigParsePrefixSuffix(string prefixsuffix) {
            // The marker is replaced by "%", and every loop symbol is removed.
            prefixsuffix = prefixsuffix.Replace("%01X%1ean/", "%");
            prefixsuffix = prefixsuffix.Replace("%04", "");
            return prefixsuffix;
        }//ConfigParsePrefixSuffix

        private string[] ConfigParseDefPrefixSuffix(string prefixsuffix) {
            return ConfigParsePrefixSuffix8200(prefixsuffix).ToArray();
        }//ConfigParseDefPrefixSuffix


        /// <summary>
        /// ConfigFormatReaderSetting - format the device configuration data for displaying.
        /// 
        /// Adding additional settable profile settings values for 82XX CRCCS file
        /// </summary>
        /// <param name="ctrl"></param>
        /// <param name="stngUI"></param>
        /// <param name="fromFile"></param>
        /// <param name="fileSettings"></param>
        /// <param name="deviceDefault"></param>
        /// <returns></returns>
        private List<Setting> ConfigFormatReaderSetting(Control ctrl, List<Setting> stngUI, bool fromFile, Dictionary<int, string> fileSettings, bool deviceDefault) {
            List<Setting> currentSettings = new List<Setting>();
            try {
                List<SettingAddrNValues> lstAddrNVal = new List<SettingAddrNValues>();
                List<SettingValue> lstAdditionVal = new List<SettingValue>();//Additional values to .crccs file
                foreach(SettingAddrNValues addrNVal in stngUI[0].AddrNValues) {
                    List<SettingValue> lstAddrVal = new List<SettingValue>();

                    int address = Int32.Parse(addrNVal.Address, System.Globalization.NumberStyles.HexNumber);
                    foreach(SettingValue val in addrNVal.Values) {
                        String strValue = val.Value;
                        String strValueName = val.Name;

                        // The first file value seen for each address is kept in
                        // _copyOffileSettings. Later values for that address do not replace it.
                        if((fromFile == true) && (fileSettings.ContainsKey(address)) && (!_copyOffileSettings.ContainsKey(address))) {
                            _copyOffileSettings.Add(address, fileSettings[address]);
                        }
                        if(val.Name.CompareTo(ConfigSettingsValueType.value.ToString()) == 0) {
                            if(fromFile == true) {
                                // The source is the file, then device defaults, then current
                                // reader values. A missing address gives null here and "0" for
                                // command characters.
                                strValue = (fileSettings.ContainsKey(address) ? fileSettings[address] : null);
                            } else if(deviceDefault == true) {
                                strValue = (_regReaderDefaults.ContainsKey(address) ? _regReaderDefaults[address] : null);
                            } else {
                                strValue = (_regReaderCurrent.ContainsKey(address) ? _regReaderCurrent[address] : null);
                            }
                            if(!string.IsNullOrEmpty(strValue)) {
                                strValue = strValue.ToUpper();
                                //Convert native value to UI binary value for check box range
                                if(addrNVal.ValueType.CompareTo(ConfigSettingsValueType.bitRange.ToString()) == 0) {
                                    // Convert the reader's native hex value to the UI value by
                                    // halving it, e.g. "8" -> 8 / 2 = 4 -> "4".
                                    // GetModifiedRegisterSettings reverses this by doubling.
                                    strValue = (Convert.ToInt32(strValue, 16) / 2).ToString("X");
                                }
                            }
                        }

                        // value checked against bit value
                        if(addrNVal.ValueType.CompareTo(ConfigSettingsValueType.bitCommand.ToString()) == 0) {
                            if(val.Name.CompareTo(ConfigSettingsValueType.commandChar.ToString()) == 0) {

                                if(fromFile) {
                                    strValue = (fileSettings.ContainsKey(address) ? fileSettings[address] : "0");
                                } else if(deviceDefault) {
                                    strValue = (_regReaderDefaults.ContainsKey(address) ? _regReaderDefaults[address] : "0");
                                } else {
                                    strValue = (_regReaderCurrent.ContainsKey(address) ? _regReaderCurrent[address] : "0");
                                }
                                int currentSetting = Int32.Parse(strValue, System.Globalization.NumberStyles.HexNumber);

                                int bitValue = Int32.Parse(addrNVal.Values.Find((SettingValue x) => { return (x.Name == "bitValue"); }).Value, System.Globalization.NumberStyles.HexNumber);

                                if(currentSetting != 0) {
                                    // Reduce the register value to a check state. With register
                                    // 0x06 and bitValue 0x04, (6 & 4) == 4 gives "1". A register
                                    // of 0 skips this test, so strValue stays the literal "0"
                                    // string.
                                    strValue = ((currentSetting & bitValue) == bitValue) ? "1" : "0";
                                }
                                strValueName = "value";
                            }
                        }

                        lstAddrVal.Add(new SettingValue(strValueName, strValue));
                    }//foreach (SettingValue val in addrNVal.Values)

                    //Add additional settable profile settings values for 82XX CRCCS file
                    if(address == 0x2D && _additionalStngs.Count > 0) {
                        //non-deviceDefault displays all 82XX settings.
                        //deviceDefault displays only EN settings.
                        if(!deviceDefault) {
                            lstAdditionVal.Add(new SettingValue("languageName", _additionalStngs[AdditionalSettings.KeyboardProfile]));
                        } else {
                            lstAdditionVal.Add(new SettingValue("languageName", "Eng"));
                        }
                    }
                    lstAddrNVal.Add(new SettingAddrNValues(addrNVal.Address, addrNVal.ValueType, lstAddrVal));
                }//foreach (SettingAddrNValues addrNVal in stngUI[0].AddrNValues)

                currentSettings.Add(new Setting(stngUI[0].OptionID, stngUI[0].ItemID, lstAddrNVal, lstAdditionVal));
            } catch(Exception excep) {
                MessageBox.Show(excep.Message);
            }
            return currentSettings;
        }//ConfigFormatReaderSetting


        private static string StringToBinary(int data) {
            // Pads to at least 6 binary digits, e.g. 5 -> "000101". Longer values are not cut.
            return Convert.ToString(data, 2).PadLeft(6, '0');
        }

        public static string BinaryToString(string data) {
            // The binary text is parsed as a byte, so more than 8 significant digits throws.
            return Convert.ToByte(data, 2).ToString();
        }
        #endregion  Display Code
    }//ConfigurationManager
}
