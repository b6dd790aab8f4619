using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Bravilio.Mvvm.ViewModel;
using Bravilio.Mvvm.VMDomain;

namespace Bravilio.Mvvm.Domain
{
    /// <summary>
    /// The members of the configuration window that its other parts, the factory and the
    /// configuration view model call: the prefix and suffix list, the radio button and check box
    /// handlers, the supported configuration files and the view model it owns. They do what the
    /// configuration view model's members of the same names do, on the window's own controls.
    /// </summary>
    public partial class ConfigurationManager
    {
        private ConfigurationViewModel configurationViewModel;

        /// <summary>
        /// Creates the configuration view model of the main window's view model, owned by this
        /// window.
        /// </summary>
        internal void GetInitialConfigurationViewModel(Window ownerWindow, IDialogService serviceProvider)
        {
            owner = ownerWindow;
            dlgService = serviceProvider;
            configurationViewModel = new ConfigurationViewModel((CodeDeviceViewModel)ViewModelDomainLocator.DefaultViewModel, serviceProvider as WpfDialogService)
            {
                Owner = this
            };
        }

        /// <summary>
        /// The configuration view model, created on first use, with the radio buttons of the
        /// configuration files.
        /// </summary>
        internal ConfigurationViewModel GetConfigurationViewModel(Window ownerWindow, IDialogService serviceProvider, List<RadioButton> configuredState)
        {
            _configXMLFileCtrls = configuredState;
            if (configurationViewModel == null)
            {
                GetInitialConfigurationViewModel(ownerWindow, serviceProvider);
            }

            return configurationViewModel;
        }

        /// <summary>
        /// Whether a configuration file is there for the reader model; the file is chosen when asked.
        /// </summary>
        internal bool IsSupportConfigXMLFound(bool setCurrentIndex, string readerModel)
        {
            foreach (RadioButton readerSupportModel in _configXMLFileCtrls)
            {
                if (readerSupportModel.Content.ToString() == readerModel)
                {
                    if (setCurrentIndex)
                    {
                        _configXMLFileCtrlSelIndex = _configXMLFileCtrls.IndexOf(readerSupportModel);
                    }

                    return SupportConfigXMLFound = true;
                }
            }

            return false;
        }

        /// <summary>
        /// On the prefix and suffix node, the reset buttons follow the default prefix and suffix the
        /// reader supports.
        /// </summary>
        internal void CheckForConfigDefPrefixSuffix(TreeViewItem treeNode)
        {
            if (treeNode.Header.ToString() == ResourceLibrary.LocalResources.MainWindowRes.ConfigCustomPrefixNSuffix)
            {
                ConfigUpdateDefPSBtns();
            }
        }

        private void ConfigUpdateDefPSBtns()
        {
            ResetDefPrefix_Config.IsEnabled = (_configDefPSStatus & ConfigReaderDefPSStatus.DefPrefixSupported) != 0;
            ResetDefSuffix_Config.IsEnabled = (_configDefPSStatus & ConfigReaderDefPSStatus.DefSuffixSupported) != 0;
        }

        internal void ConfigClearPSListBoxItems(ConfigPSState nPrefixSuffix = ConfigPSState.Both)
        {
            foreach (ConfigPSListItem item in PSListItems(item => nPrefixSuffix == ConfigPSState.Both || item.IsPrefix == (nPrefixSuffix == ConfigPSState.Prefix)))
            {
                configLstOutputTextFormat.Items.Remove(item);
            }
        }

        internal List<string> GetPrefixList()
        {
            return PSListItems(item => item.IsPrefix).Select(item => item.FormatHexValue).ToList();
        }

        internal List<string> GetSuffixList()
        {
            return PSListItems(item => !item.IsPrefix).Select(item => item.FormatHexValue).ToList();
        }

        /// <summary>
        /// An entry for a prefix or suffix character by its name: "/" and its two hex digits, a
        /// keyboard entry wrapped as "/01Y/1ean/2f/..." ending with "/04", or the escaped name when
        /// it is no known character.
        /// </summary>
        private ConfigPSListItem AddConfigPSItem(string key)
        {
            var item = new ConfigPSListItem { DisplayString = key };
            if (!_dicConfigPS.TryGetValue(key, out string code))
            {
                item.FormatHexValue = Uri.EscapeDataString(key);
            }
            else if (!code.Contains("/"))
            {
                item.FormatHexValue = "/" + code;
            }
            else
            {
                item.FormatHexValue = code.Replace("/", "/01Y/1ean/2f/") + "/04";
            }

            return item;
        }

        /// <summary>
        /// An entry for a prefix or suffix read back: its character when the value is a known one,
        /// otherwise free text.
        /// </summary>
        private ConfigPSListItem AddConfigValuePSItem(string value)
        {
            return _dicConfigPS.ContainsValue(value) ? AddConfigPSItem(DLUtility.GetKey(_dicConfigPS, value)) : AddConfigFreeTexField(value);
        }

        /// <summary>
        /// Free text, URI-escaped with every "%" replaced by "/" ("A&amp;" gives "A/26").
        /// </summary>
        private ConfigPSListItem AddConfigFreeTexField(string text)
        {
            currentViewSelectedItem.SelectedItem = configOutputTextFormat;
            ShowConfigChangeMsgBox = true;
            return new ConfigPSListItem { DisplayString = text, FormatHexValue = Uri.EscapeDataString(text).Replace("%", "/") };
        }

        /// <summary>
        /// Adds a character on the side chosen, after dropping that side's delete or reset entry,
        /// and shows the output list.
        /// </summary>
        private void UpdateOutputFormatListBox(ConfigPSListItem item)
        {
            ConfigCheckNRemoveDelResetItems(PrefixSelected);
            currentViewSelectedItem.SelectedItem = configOutputTextFormat;
            ShowConfigChangeMsgBox = true;
            ConfigAddPSToOutputLstBox(item, PrefixSelected);
        }

        /// <summary>
        /// Prefixes go just before the bold Decode Data row, suffixes at the end.
        /// </summary>
        private void ConfigAddPSToOutputLstBox(ConfigPSListItem item, bool isPrefix)
        {
            try
            {
                item.IsPrefix = isPrefix;
                if (isPrefix)
                {
                    var decodeData = configLstOutputTextFormat.Items.Cast<ConfigPSListItem>()
                        .First(i => i.PSFontWeight == "Bold" && i.DisplayString == ConfigurationSettings.ConfigPSDefaults[1]);
                    configLstOutputTextFormat.Items.Insert(configLstOutputTextFormat.Items.IndexOf(decodeData), item);
                }
                else
                {
                    configLstOutputTextFormat.Items.Add(item);
                }

                UpdatePSListToDifferenceTab();
            }
            catch (Exception x)
            {
                MessageBox.Show(x.Message + "ConfigAddPSToOutputLstBox");
            }
        }

        private void ConfigCheckNRemoveDelResetItems(bool isPrefix)
        {
            foreach (ConfigPSListItem item in PSListItems(item => item.IsPrefix == isPrefix && item.IsResetOrDel))
            {
                configLstOutputTextFormat.Items.Remove(item);
            }
        }

        /// <summary>
        /// The prefix and suffix characters of the output list that match, without its bold rows.
        /// </summary>
        private List<ConfigPSListItem> PSListItems(Func<ConfigPSListItem, bool> predicate)
        {
            return configLstOutputTextFormat.Items.Cast<ConfigPSListItem>().Where(item => item.PSFontWeight != "Bold" && predicate(item)).ToList();
        }

        private void ConfigRadioButtonSettingChanged(object sender, RoutedEventArgs e)
        {
            ConfigToggleSettingChanged(sender, e, ConfigUpdateRadioBtnState);
        }

        private void ConfigCheckButtonSettingChanged(object sender, RoutedEventArgs e)
        {
            ConfigToggleSettingChanged(sender, e, ConfigUpdateCheckBtnState);
        }

        /// <summary>
        /// Stores the radio button's or check box's setting, then updates the differences and the
        /// dependent controls, as a combo box change does.
        /// </summary>
        private void ConfigToggleSettingChanged(object sender, RoutedEventArgs e, Action<object, bool> updateState)
        {
            try
            {
                var toggle = (ToggleButton)sender;
                updateState(toggle.DataContext, toggle.IsChecked == true);
                ConfigUpdateDifferencesFromDefault(sender, e);
                EnableDisableDependencyItems();
            }
            catch (Exception x)
            {
                MessageBox.Show(x.Message);
            }
        }
    }
}
