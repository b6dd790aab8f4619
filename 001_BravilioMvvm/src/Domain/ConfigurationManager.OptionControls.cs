using Bravilio.Mvvm.Configuration;
using Ionic.Zip;
using ResourceLibrary.LocalResources;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using System.Windows.Data;
#if DEBUG
 using System.Windows.Data;
using MessageBox = System.Windows.MessageBox;
using Mouse = System.Windows.Input.Mouse;
 using Binding = System.Windows.Data.Binding;
#endif


namespace Bravilio.Mvvm.Domain
{
  public partial class ConfigurationManager : Window
  {
    void AddSubConfigGroupBoxNodes(XmlNode node, GroupBox groupOptions)
    {
      try
      {
        StackPanel grpBoxStkPanel = new StackPanel();
        groupOptions.Content = grpBoxStkPanel;

        foreach (XmlNode optionNode in node.SelectNodes("option"))
        {
          foreach (XmlNode controlItemNode in optionNode.SelectNodes("control/*"))
          {
            var itemSelectionSettings = this.GetConfigItemSelectionReg(controlItemNode, optionNode.Attributes["ID"].Value);

            // Keep item selection in Reader8200Settings
            _configReader8200Settings[optionNode.Attributes["ID"].Value] = itemSelectionSettings;
            if (controlItemNode.Name.CompareTo("comboBox") == 0)
            {
              
              var XItems = controlItemNode.SelectNodes("comboBoxItem");
              
              List<System.Windows.Controls.Control> optionItemsSettings = new List<System.Windows.Controls.Control>();

              ComboBox grpComboBoxitemsSettings = new ComboBox();
              grpComboBoxitemsSettings.Name = controlItemNode.Attributes["comboBoxName"].Value;
              grpComboBoxitemsSettings.Margin = new Thickness(12, 3, 0, 3);
              grpComboBoxitemsSettings.HorizontalAlignment = HorizontalAlignment.Left;

              foreach (XmlNode cbItemNode in XItems)
              {
                ComboBoxItem cbItem = new ComboBoxItem();

                cbItem.Content = GetConfigStringLocale(cbItemNode.Attributes["ID"].Value, ConfigSettingsLocale.Text);

                cbItem.ToolTip = GetConfigStringLocale(cbItemNode.Attributes["ID"].Value, ConfigSettingsLocale.ToolTip);

                cbItem.DataContext = this.GetConfigItemSettings(optionNode.Attributes["ID"].Value, cbItemNode.Attributes["ID"].Value, cbItemNode);

                var rslt = ((List<Setting>)cbItem.DataContext).Except(itemSelectionSettings, new SettingComparer());

                if (!rslt.Any())
                {
                  List<SettingAddrNValues> addrNValClone = ((List<Setting>)cbItem.DataContext)[0].AddrNValues.Select(x => x.Clone() as SettingAddrNValues).ToList();
                  if (!_configCurrDisplaySettings.ContainsKey(optionNode.Attributes["ID"].Value))
                  {
                    _configCurrDisplaySettings.Add(optionNode.Attributes["ID"].Value, new CurrentControlSetting(cbItemNode.Attributes["ID"].Value, addrNValClone));
                  }
                  else
                  {
                    _configCurrDisplaySettings[optionNode.Attributes["ID"].Value] = new CurrentControlSetting(cbItemNode.Attributes["ID"].Value, addrNValClone);
                  }
                  cbItem.IsSelected = true;

                  if (!_configXMLDefaultControls.ContainsKey(optionNode.Attributes["ID"].Value))
                  {
                    this._configXMLDefaultControls.Add(optionNode.Attributes["ID"].Value, new DefaultControls((Control)cbItem, 0));
                  }
                  else
                  {
                    _configXMLDefaultControls[optionNode.Attributes["ID"].Value] = new DefaultControls((Control)cbItem, 0);
                  }

                  cbItem.Content = cbItem.Content?.ToString() + GetConfigStringLocale("uiDefault", ConfigSettingsLocale.Text, true);

                }

                grpComboBoxitemsSettings.Items.Add(cbItem);
                optionItemsSettings.Add(cbItem);
              }
          
              grpComboBoxitemsSettings.SelectionChanged += this.ConfigComboBoxSettingChanged;

              ParseConfigDependency(optionNode, grpComboBoxitemsSettings, groupOptions);
              grpBoxStkPanel.Children.Add(grpComboBoxitemsSettings);
              if(!this._configAllControls.ContainsKey(optionNode.Attributes["ID"].Value)) {
                  this._configAllControls.Add(optionNode.Attributes["ID"].Value, optionItemsSettings);
              }
            }

            if (controlItemNode.Name.CompareTo("radioButton") == 0)
            {
              var XItems = controlItemNode.SelectNodes("radioButtonItem");
              List<System.Windows.Controls.Control> optionItemsSettings = new List<System.Windows.Controls.Control>();

              foreach (XmlNode rbNode in XItems)
              {
                RadioButton radioBtnOption = new RadioButton();

                radioBtnOption.Name = rbNode.Attributes["radioButtonName"].Value;

                radioBtnOption.Content = GetConfigStringLocale(rbNode.Attributes["ID"].Value, ConfigSettingsLocale.Text);

                radioBtnOption.ToolTip = GetConfigStringLocale(rbNode.Attributes["ID"].Value, ConfigSettingsLocale.ToolTip);

                radioBtnOption.DataContext = this.GetConfigItemSettings(optionNode.Attributes["ID"].Value, rbNode.Attributes["ID"].Value, rbNode);

                radioBtnOption.Checked += this.ConfigRadioButtonSettingChanged;
                radioBtnOption.Unchecked += this.ConfigRadioButtonSettingChanged;

                radioBtnOption.Margin = new Thickness(12, 3, 0, 3);

                this.ParseConfigDependency(optionNode, radioBtnOption, groupOptions);
                
                if (!((List<Setting>)radioBtnOption.DataContext).Except(itemSelectionSettings, new SettingComparer()).Any()   & (optionNode.Attributes["ID"].Value != ConfigExcepModes[0]))
                {
                  if (!_configCurrDisplaySettings.ContainsKey(optionNode.Attributes["ID"].Value))
                  {
                    _configCurrDisplaySettings.Add(optionNode.Attributes["ID"].Value, new CurrentControlSetting(rbNode.Attributes["ID"].Value, ((List<Setting>)radioBtnOption.DataContext)[0].AddrNValues));
                  }
                  else
                  {
                    _configCurrDisplaySettings[optionNode.Attributes["ID"].Value] = new CurrentControlSetting(rbNode.Attributes["ID"].Value, ((List<Setting>)radioBtnOption.DataContext)[0].AddrNValues);
                  }
                  _initStartUpSelection.Add(radioBtnOption);
                  _configXMLDefaultControls[optionNode.Attributes["ID"].Value] = new DefaultControls(radioBtnOption, 1);

                  radioBtnOption.Content = radioBtnOption.Content?.ToString() + GetConfigStringLocale("uiDefault", ConfigSettingsLocale.Text, true);
                }

                optionItemsSettings.Add(radioBtnOption);

                if (grpBoxStkPanel.Children.Count == 0 && optionNode.Attributes["ID"].Value == ConfigExcepModes[0])
                {
                  RadioButton noChangeRBtn = new RadioButton();

                  noChangeRBtn.Content = MainWindowRes.ConfigNoChangeRdBtnContent;

                  noChangeRBtn.Margin = new Thickness(12, 3, 0, 3);
                  noChangeRBtn.IsChecked = true;

                  grpBoxStkPanel.Children.Add(noChangeRBtn);

                  List<Control> noChangeIdControls = new List<Control>();
                  noChangeIdControls.Add(noChangeRBtn);
                  this._configAllControls["CommNoChange"] = noChangeIdControls;
                }

                grpBoxStkPanel.Children.Add(radioBtnOption);
              }

              if (!this._configAllControls.ContainsKey(optionNode.Attributes["ID"].Value)) {
                this._configAllControls.Add(optionNode.Attributes["ID"].Value, optionItemsSettings);
              }
            }



            if (controlItemNode.Name.CompareTo("checkBox") == 0)
            {
              CheckBox  optionCheckBox = new CheckBox();

              optionCheckBox.Name = controlItemNode.Attributes["checkBoxName"].Value;
              optionCheckBox.Content = GetConfigStringLocale(controlItemNode.Attributes["ID"].Value, ConfigSettingsLocale.Text);
              optionCheckBox.ToolTip = GetConfigStringLocale(controlItemNode.Attributes["ID"].Value, ConfigSettingsLocale.ToolTip);
              optionCheckBox.DataContext = this.GetConfigItemSettings(optionNode.Attributes["ID"].Value, controlItemNode.Attributes["ID"].Value, controlItemNode);

              //Set handlers
              optionCheckBox.Checked += this.ConfigCheckButtonSettingChanged;
              optionCheckBox.Unchecked += this.ConfigCheckButtonSettingChanged;

              this.ParseConfigDependency(optionNode, optionCheckBox, groupOptions);
            

              if (IsConfigCheckBoxChecked(optionCheckBox.DataContext,false, true))
              {
                _initStartUpSelection.Add(optionCheckBox);
                _configXMLDefaultControls[optionNode.Attributes["ID"].Value] = new DefaultControls(optionCheckBox, 1);

                optionCheckBox.Content = optionCheckBox.Content?.ToString() + GetConfigStringLocale("uiDefaultChecked", ConfigSettingsLocale.Text, true);
              }
              else
              {
                _configXMLDefaultControls[optionNode.Attributes["ID"].Value] = new DefaultControls((Control)optionCheckBox, 0);

                optionCheckBox.Content = optionCheckBox.Content?.ToString() + GetConfigStringLocale("uiDefaultUnchecked", ConfigSettingsLocale.Text,true);
              }

              optionCheckBox.Margin = new Thickness(12, 3, 0, 3);
              grpBoxStkPanel.Children.Add(optionCheckBox);
              this.EnableDisableDependencyItems();

              if (!this._configAllControls.ContainsKey(optionNode.Attributes["ID"].Value))
              {
                this._configAllControls.Add(optionNode.Attributes["ID"].Value, new List<Control> { (Control)optionCheckBox});
              }
            }

            if (controlItemNode.Name.CompareTo("trackBar") == 0)
            {
              System.Windows.Controls.Slider trackBarSettings = new System.Windows.Controls.Slider();

              trackBarSettings.Name = controlItemNode.Attributes["trackBarName"].Value;
              trackBarSettings.Margin = new Thickness(6, 3, 0, 3);
              trackBarSettings.TickPlacement = System.Windows.Controls.Primitives.TickPlacement.BottomRight;
              trackBarSettings.IsSnapToTickEnabled = true;
              trackBarSettings.ToolTip = GetConfigStringLocale(controlItemNode.SelectSingleNode("units").Attributes["ID"].Value, ConfigSettingsLocale.ToolTip);

              System.Windows.Controls.Label trackBarLabel = new System.Windows.Controls.Label();
              trackBarLabel.Margin = new Thickness(6, 3, 0, 3);

              XmlNode trackBarText = controlItemNode.SelectSingleNode("trackBarLabel");
              trackBarLabel.Content = this.GetConfigStringLocale(trackBarText.Attributes["ID"].Value, ConfigSettingsLocale.Text);


              int parsedVal;
              int.TryParse(controlItemNode.SelectSingleNode("minimum/text()").Value.Trim(), out parsedVal);
              trackBarSettings.Minimum = parsedVal ;

              int.TryParse(controlItemNode.SelectSingleNode("maximum/text()").Value.Trim(), out parsedVal);
              trackBarSettings.Maximum = parsedVal;

              int.TryParse(controlItemNode.SelectSingleNode("smallChange/text()").Value.Trim(), out parsedVal);
              trackBarSettings.SmallChange = parsedVal;

              trackBarSettings.DataContext = this.GetConfigItemSettings(optionNode.Attributes["ID"].Value, trackBarText.Attributes["ID"].Value, controlItemNode);



              var areDecimal = controlItemNode.SelectSingleNode("decimalValue/text()").Value == "true" ? true : false;
              var ValueMultiplier = int.Parse(controlItemNode.SelectSingleNode("valueMultiplier/text()").Value);
              this._configSliderDecNMultiplier[optionNode.Attributes["ID"].Value] = new SliderControl(areDecimal, ValueMultiplier);

              trackBarSettings.Value = this.GetConfigItemTrackValue(trackBarSettings.DataContext, true, areDecimal);
              trackBarSettings.ValueChanged += this.ConfigTrackValueChanged;



              System.Windows.Controls.TextBlock trackValueCur = new System.Windows.Controls.TextBlock();
              trackValueCur.Margin = new Thickness(6, 3, 0, 3);

              Binding trackBarValBinding = new Binding("Value");
              trackBarValBinding.Source = trackBarSettings;

              trackValueCur.SetBinding(System.Windows.Controls.TextBlock.TextProperty, trackBarValBinding);

              System.Windows.Controls.DockPanel.SetDock(trackValueCur, System.Windows.Controls.Dock.Right);

              System.Windows.Controls.Label trackBarDefaultLabel = new Label();
              trackBarDefaultLabel.Margin = new Thickness(0, -2, 0, 0);
              trackBarDefaultLabel.Content = string.Format("(" + GetConfigStringLocale("uiDefault", ConfigSettingsLocale.Text) + ":{0})", trackBarSettings.Value);
              System.Windows.Controls.DockPanel.SetDock(trackBarDefaultLabel, System.Windows.Controls.Dock.Right);

              ParseConfigDependency(optionNode, trackBarSettings, groupOptions);

              this._configXMLDefaultControls.Add(optionNode.Attributes["ID"].Value, new DefaultControls(trackBarSettings,(int)trackBarSettings.Value));
              if (!_configCurrDisplaySettings.ContainsKey(optionNode.Attributes["ID"].Value))
              {
                _configCurrDisplaySettings.Add(optionNode.Attributes["ID"].Value, new CurrentControlSetting(optionNode.Attributes["ID"].Value, ((List<Setting>)trackBarSettings.DataContext)[0].AddrNValues));
              }
              else
              {
                _configCurrDisplaySettings[optionNode.Attributes["ID"].Value] = new CurrentControlSetting(optionNode.Attributes["ID"].Value, ((List<Setting>)trackBarSettings.DataContext)[0].AddrNValues);
              }

              //check and set dependency control state
              EnableDisableDependencyItems();

              DockPanel trackBarDockPanel = new DockPanel();
              trackBarDockPanel.LastChildFill = true;
              trackBarDockPanel.Children.Add(trackBarLabel);
              trackBarDockPanel.Children.Add(trackBarDefaultLabel);
              trackBarDockPanel.Children.Add(trackValueCur);
              trackBarDockPanel.Children.Add(trackBarSettings);
              grpBoxStkPanel.Children.Add(trackBarDockPanel);

              if (!this._configAllControls.ContainsKey(optionNode.Attributes["ID"].Value)) {
                this._configAllControls.Add(optionNode.Attributes["ID"].Value, new List<Control>{(Control)trackBarSettings});
              }
            }
          }
        }
      }
      catch (System.Exception exp)
      {
        MessageBox.Show(exp.Message);
      }
    }


    private void ConfigTrackValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
      this.ConfigUpdateDifferencesFromDefault(sender,e);
    }

    private int SetConfigItemTrackValue(object dataContext, double newValue)
    {
      var value = 0;
      try
      {
        foreach (Setting setting in (List<Setting>)dataContext)
        {
          if (_configSliderDecNMultiplier.ContainsKey(setting.OptionID))
          {
            newValue = newValue * _configSliderDecNMultiplier[setting.OptionID].ValueMultiplier;
          }
          var hexChar = _configSliderDecNMultiplier[setting.OptionID].DecimalValue ? "#" : "";
          var stngAddrVals = new List<SettingAddrNValues>(); ;
          foreach (var addrValues in setting.AddrNValues)
          {

            var addrListValues = addrValues.Values;
            var valObj = addrListValues.Find(x => x.Name == "value"); 
            if(valObj != null)
            {
              valObj.Value = hexChar + newValue.ToString();
            } else
            {
              addrListValues.Add(new SettingValue("value", hexChar + newValue.ToString()));
            }
            stngAddrVals.Add(new SettingAddrNValues(addrValues.Address, addrValues.ValueType, addrListValues));


          }
          if (!_configCurrDisplaySettings.ContainsKey(setting.OptionID))
          {
            _configCurrDisplaySettings.Add(setting.OptionID, new CurrentControlSetting(setting.ItemID, stngAddrVals));
          }
          else
          {
            _configCurrDisplaySettings[setting.OptionID] = new CurrentControlSetting(setting.ItemID, stngAddrVals);

          }
        }
      }
      catch (System.Exception exp)
      {
        MessageBox.Show(exp.Message);
      }
      return value;
    }

    internal int GetConfigItemTrackValue(object dataContext, bool isDefault, bool decimalDefault )
    {
      var value = 0;
      try
      {
        foreach (Setting setting in (List<Setting>)dataContext)
        {
          foreach (var addrNValues in setting.AddrNValues)
          {
            var addrNValueSrc = addrNValues.Values;

            var rslt = isDefault ? addrNValueSrc.Find(x => x.Name == "defaultValue") : addrNValueSrc.Find(x => x.Name == "value");

            if (rslt != null)
            {

              if (!decimalDefault)
                  { int.TryParse(rslt.Value, out value); }
                else// Hex Convert
                  {
                  value = int.Parse(rslt.Value, System.Globalization.NumberStyles.HexNumber); }
              return value;
            }

          }


        }
      }
      catch (System.Exception exp)
      {
        MessageBox.Show(exp.Message);
      }
      return value;
    }

    private void ConfigUpdateRadioBtnState(object dataContext, bool isChecked)
    {
      try
      {
        foreach (Setting setting in (List<Setting>)dataContext)
        {
          var settingVals = new List<SettingAddrNValues>();
          foreach (var addrNValues in setting.AddrNValues)
          {
            string parsedVal = null;
            var addrNValueSrc = addrNValues.Values;
            var settingVal = new List<SettingValue>();
            if (addrNValues.ValueType.CompareTo(ConfigSettingsValueType.value.ToString()) == 0)
            {
              parsedVal = addrNValueSrc.Find(x => x.Name == "value").Value;
              settingVal.Add(new SettingValue("value", parsedVal));

            }
            else if(addrNValues.ValueType.CompareTo(ConfigSettingsValueType.mnemonic.ToString()) == 0 ) {
                parsedVal = addrNValueSrc.Find(x => x.Name == "value").Value;
                settingVal.Add(new SettingValue("value", parsedVal));
            } 
            else if (addrNValues.ValueType.CompareTo(ConfigSettingsValueType.bitCommand.ToString()) == 0)
            {
              settingVal.Add(new SettingValue("commandChar", addrNValueSrc.Find(x => x.Name == "commandChar").Value));
              settingVal.Add(new SettingValue("bitValue", addrNValueSrc.Find(x => x.Name == "bitValue").Value));
            }
            else if (addrNValues.ValueType.CompareTo(ConfigSettingsValueType.bitRange.ToString()) == 0)
            {
              settingVal.Add(new SettingValue("bitValue", addrNValueSrc.Find(x => x.Name == "bitValue").Value));
              settingVal.Add(new SettingValue("value", addrNValueSrc.Find(x => x.Name == "value").Value));
            }

            settingVals.Add(new SettingAddrNValues(addrNValues.Address, addrNValues.ValueType, settingVal));

          }
          if (setting.OptionID == ConfigExcepModes[0] && !isChecked && _configCurrDisplaySettings.ContainsKey(setting.OptionID))
          {
            _configCurrDisplaySettings[setting.OptionID] = new CurrentControlSetting("" , null);
          }
          else if (!_configCurrDisplaySettings.ContainsKey(setting.OptionID))
          {
            _configCurrDisplaySettings.Add(setting.OptionID, new CurrentControlSetting(setting.ItemID, settingVals));
          }
          else
          {
            _configCurrDisplaySettings[setting.OptionID] = new CurrentControlSetting(setting.ItemID, settingVals);
          }
        }
      }
      catch (System.Exception exp)
      {
        MessageBox.Show(exp.Message);
      }
    }
    private void ConfigUpdateCheckBtnState(object dataContext, bool isChecked)
    {
      try
      {
        foreach (Setting setting in (List<Setting>)dataContext)
        {
          var settingVals = new List<SettingAddrNValues>();
          foreach (var addrNValues in setting.AddrNValues)
          {
            string settingVal = null;
            var addrNValueSrc = addrNValues.Values;
            var setAddrNVal = new List<SettingValue>();
            if (addrNValues.ValueType.CompareTo(ConfigSettingsValueType.value.ToString()) == 0
                || addrNValues.ValueType.CompareTo(ConfigSettingsValueType.mnemonic.ToString()) == 0)
            {
              settingVal = !isChecked ? addrNValueSrc.Find(x => x.Name == "uncheckedValue").Value : addrNValueSrc.Find(x => x.Name == "checkedValue").Value;
              setAddrNVal.Add(new SettingValue("value", settingVal));


            }
            else if (addrNValues.ValueType.CompareTo(ConfigSettingsValueType.bitCommand.ToString()) == 0)
            {
              setAddrNVal.Add(new SettingValue("bitValue", addrNValueSrc.Find(x => x.Name == "bitValue").Value));
              if (isChecked)
              {
                settingVal = addrNValueSrc.Find(x => x.Name == "checkedCommandChar").Value.CompareTo("O") == 0 ? "1" : "0";
              }
              else
              {

                settingVal = addrNValueSrc.Find(x => x.Name == "uncheckedCommandChar").Value.CompareTo("Q") == 0 ? "0" : "1";
              }
              setAddrNVal.Add(new SettingValue("value", settingVal));
            }
            settingVals.Add(new SettingAddrNValues(addrNValues.Address, addrNValues.ValueType, setAddrNVal));

          }
          if (!_configCurrDisplaySettings.ContainsKey(setting.OptionID))
          {
            _configCurrDisplaySettings.Add(setting.OptionID, new CurrentControlSetting(setting.ItemID, settingVals));
          }
          else
          {
            _configCurrDisplaySettings[setting.OptionID] = new CurrentControlSetting(setting.ItemID, settingVals);
          }
        }
      }
      catch (System.Exception exp)
      {
        MessageBox.Show(exp.Message);
      }
    }

    public string GetDefaultConfigAddrValue(string address)
    {
      int address_hex = Int32.Parse(address, System.Globalization.NumberStyles.HexNumber);
      if (!IsCurrConfigFileStngs)
      {
        if (!_regReaderDefaults.ContainsKey(address_hex))
        {
          return null;
        }
        return _regReaderDefaults[address_hex];
      }
      else
      {
        if (!_fileSettings.ContainsKey(address_hex))
        {
          return null;
        }
        return _fileSettings[address_hex];
      }

    }
    public string GetCurrentConfigAddrValue(string address)
    {
      int address_hex = Int32.Parse(address, System.Globalization.NumberStyles.HexNumber);
      if (!IsCurrConfigFileStngs)
      {
        if (!_regReaderCurrent.ContainsKey(address_hex))
        {
          return null;
        }
        return _regReaderCurrent[address_hex];
      }
      else
      {
        if (!_fileSettings.ContainsKey(address_hex))
        {
          return null;
        }
        return _fileSettings[address_hex];
      }
    }
  }

}
