/*
 * Static front end over the ConfigurationManager singleton; most members just forward to
 * ConfigurationManager.GetManager(). It also keeps its own static state: the Properties dependency
 * list, radio-button lists for the configuration XML files, a requested and an applied file index,
 * and three flags that record a read from the reader. The requested index is written through
 * SetConfigurationXMLFileCtrlSelectedIndex or by the three-argument LoadReaderConfigSettings8200.
 * GetConfigurationViewModel copies it into _configXMLFileCtrlSelIndex when it is in range, and
 * GetSettingsFromReaderViaViewModel later uses that value to pick which file control to pass to
 * ConfigReaderSelectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Xml;
using Bravilio.Mvvm.Configuration;
using Bravilio.Mvvm.ViewModel;

namespace Bravilio.Mvvm.Domain
{
    public static class ConfigurationFactory
    {
        /// <summary>
        /// Copy of one DependencySubSetting, built by GetSettingsFromReaderViaViewModel: an address
        /// plus the setting values it depends on.
        /// </summary>
        public sealed class DependentPropertyItem
        {
            public string Address;
            public List<SettingValue> DependentValue;

            public DependentPropertyItem(string address, List<SettingValue> dependentValue)
            {
                this.Address = address;
                this.DependentValue = dependentValue;
            }
        }

        public enum DependentPropertyType { None, Root, OR, AND };

        /// <summary>
        /// One entry per DependencyItems read from the manager. The public fields and the
        /// properties share the same storage, so writing either one changes both.
        /// </summary>
        public class DependentProperty
        {
            public object DependentItem;
            public Dictionary<string, List<DependentPropertyItem>> nameAndDependencies;
            public DependentPropertyType dependentType;
            public DependentPropertyType DependentType
            {
                get
                {
                    return this.dependentType;
                }
                set
                {
                    this.dependentType = value;
                }
            }

            public bool Hidden;
            public Control GroupBox;

            public Dictionary<string, List<DependentPropertyItem>> NameAndDependencies
            {
                get
                {
                    return nameAndDependencies;
                }
                set
                {
                    nameAndDependencies = value;
                }
            }

        }

        /// <summary>
        /// Shared result list. Each GetSettingsFromReaderViaViewModel call clears and refills it
        /// and returns this same instance, so a caller holding an earlier result sees it change.
        /// </summary>
        public static List<DependentProperty> Properties = new List<DependentProperty>();
        private static List<RadioButton> _configXMLFileCtrl = new List<RadioButton>();
        /// <summary>
        /// These flags are private and written only in GetSettingsFromReaderViaViewModel.
        /// isFromReader and isXMLCurrent become true there and nothing here resets them;
        /// areCurrentFileSettings is true only during the ConfigReaderSelectionChanged call.
        /// </summary>
        private static bool isFromReader = false;
        private static bool areCurrentFileSettings = false;
        private static bool isXMLCurrent = false;
        /// <summary>
        /// Applied file index. GetConfigurationViewModel copies the requested index into it only
        /// when that index is below the count of _configXMLFileCtrl.
        /// </summary>
        private static int _configXMLFileCtrlSelIndex = 0;
        private static Label ConfigStartGetStngsLabel = new Label();
        private static Label CurrentConfigStngLabel = new Label();
        /// <summary>
        /// Snapshot of the radio buttons last accepted by the three-argument
        /// LoadReaderConfigSettings8200; its count decides whether the next call reloads.
        /// </summary>
        public static List<RadioButton> _configuredList = new List<RadioButton>();
        /// <summary>
        /// The setter body is empty, so this always reports isFromReader, which only
        /// GetSettingsFromReaderViaViewModel sets.
        /// </summary>
        public static bool IsGetFromReader
        {
            get
            {
                return isFromReader;
            }
            private set
            {

            }
        }
        public static bool IsCurrConfigFileStngs
        {
            get
            {
                return areCurrentFileSettings;
            }
            private set
            {

            }
        }
        public static bool IsXMLCurrentDefault
        {
            get
            {
                return isXMLCurrent;
            }
            private set
            {

            }
        }
        public static int XMLFileControlIndex
        {
            get
            {
                return _configXMLFileCtrlSelIndex;
            }
            private set
            {

            }
        }
        internal static List<RadioButton> ConfigXMLFileCtrls
        {
            get
            {
                return _configXMLFileCtrl;
            }
            set
            {
                _configXMLFileCtrl = value;
            }
        }
        /// <summary>
        /// The getter creates an empty ListBox on the manager when none exists, so it never returns
        /// null. The setter changes ItemsSource only when a list box already exists, and otherwise
        /// does nothing.
        /// </summary>
        public static ItemCollection CurrentConfiguredOutputItems
        {
            get
            {
                ListBox lstConfiguredTextOutputFormat = ConfigurationManager.GetManager().CurrentConfiguredTextOutputFormat;

                if (lstConfiguredTextOutputFormat == null)
                {
                    lstConfiguredTextOutputFormat = new ListBox();
                    ConfigurationManager.GetManager().CurrentConfiguredTextOutputFormat = lstConfiguredTextOutputFormat;
                }

                return ConfigurationManager.GetManager().CurrentConfiguredTextOutputFormat.Items;
            }
            set
            {
                if (ConfigurationManager.GetManager().CurrentConfiguredTextOutputFormat != null)
                {
                    ConfigurationManager.GetManager().CurrentConfiguredTextOutputFormat.ItemsSource = value;
                }
            }
        }
        public static string[] CurrentDifferentConfigurationSettings
        {
            get
            {
                return ConfigurationManager.GetManager().ConfigPSDiffTabStrings;
            }
            set
            {
                ConfigurationManager.GetManager().ConfigPSDiffTabStrings = value;
            }
        }
        /// <summary>
        /// Unlike CurrentConfiguredOutputItems, this does not create the list box, so it assumes
        /// the manager's CurrentConfiguredTextOutputFormat already exists.
        /// </summary>
        public static object CurrentSelectedOutputFormat
        {
            get
            {
                return ConfigurationManager.GetManager().CurrentConfiguredTextOutputFormat.SelectedItem;
            }
            set
            {
                ConfigurationManager.GetManager().CurrentConfiguredTextOutputFormat.SelectedItem = value;
            }
        }

        public static bool ShowConfigChangeMsgBoxVisibleState
        {
            get
            {
                return ConfigurationManager.GetManager().ShowConfigChangeMsgBoxVisibleState;
            }
            set
            {
                ConfigurationManager.GetManager().ShowConfigChangeMsgBoxVisibleState = value;
            }
        }

        /// <summary>
        /// Requested configuration XML index. LoadReaderConfigSettings8200() and
        /// GetConfigurationViewModel read it, and the three-argument overload writes it.
        /// </summary>
        public static int SetConfigurationXMLFileCtrlSelectedIndex { get; set; }

        /// <summary>
        /// Loads the settings for the currently requested XML index, then returns the manager's
        /// SelectedItem panel.
        /// </summary>
        public static StackPanel LoadReaderConfigSettings8200()
        {
            ConfigurationManager cm = ConfigurationManager.GetManager();
            int selIndexOfConfiguredXML = SetConfigurationXMLFileCtrlSelectedIndex;
            cm.LoadReaderConfigSettings8200(selIndexOfConfiguredXML);
            return cm.SelectedItem;
        }

        public static string GetCurrentConfigurationPSForString(string valueForKey)
        {
            return ConfigurationManager.GetManager().ConfigPSIndex(valueForKey);
        }

        public static int ConfigAddToDifferencesFromDefaultTab(object sender, string PSStratWith, string PSSlist)
        {
            return ConfigurationManager.GetManager().ConfigAddToDifferencesFromDefaultTab(sender, PSStratWith, PSSlist);
        }

        public static void ConfigRemoveAllFromOutputTextTab(string optionID, bool UpdateUIBack)
        {
            ConfigurationManager.GetManager().ConfigRemoveAllFromOutputTextTab(optionID, UpdateUIBack);
        }

        public static void LoadReaderConfigSettings8200(CodeDevice currentDevice, List<RadioButton> configuredList, int selectedIndex)
        {
            // Reloads only when the new list is longer than the cached one or the index moved
            // lower. For example, with 3 cached buttons and index 2, a call with 3 buttons and
            // index 1 reloads, while 3 buttons and index 2 does nothing.
            if (configuredList.Count > _configuredList.Count || selectedIndex < SetConfigurationXMLFileCtrlSelectedIndex)
            {
                _configuredList.Clear();
                foreach (System.Windows.Controls.RadioButton rb in configuredList)
                {
                    _configuredList.Add(rb);
                }
                SetConfigurationXMLFileCtrlSelectedIndex = selectedIndex;
                // The manager receives the caller's list, not the _configuredList copy.
                ConfigurationManager.GetManager().LoadReaderConfigSettings8200(currentDevice, configuredList);
            }
        }

        public static void ConfigClearPSListBoxItems(ConfigPSState valueToClear)
        {
            ConfigPSState PSState = valueToClear;
            ConfigurationManager.GetManager().ConfigClearPSListBoxItems(PSState);
        }

        public static List<String> GetPrefixList()
        {
            return ConfigurationManager.GetManager().GetPrefixList();
        }

        public static List<String> GetSuffixList()
        {
            return ConfigurationManager.GetManager().GetSuffixList();
        }

        public static void LoadConfigurationFile()
        {
            ConfigurationManager.GetManager().LoadConfigurationFile();
        }

        public static void GetInitialConfigurationViewModel(CodeDevice initialDevice, Window ownerWindow, IDialogService serviceProvider)
        {
            ConfigurationManager cm = ConfigurationManager.GetManager();

            // The manager's view model is set up first; the configuration tree loads only when a
            // device is supplied.
            cm.GetInitialConfigurationViewModel(ownerWindow, serviceProvider);
            if ( initialDevice == null ) return;
            cm.LoadConfigurationTree(initialDevice);
        }

        public static ConfigurationViewModel GetConfigurationViewModel(Window ownerWindow, IDialogService serviceProvider, List<RadioButton> configuredState)
        {
            // Takes the device from CurrentDeviceSingleton.Single. A null device still returns the
            // view model, but skips loading the tree.
            CodeDevice device = CurrentDeviceSingleton.Single;
            ConfigurationManager cm = ConfigurationManager.GetManager();
            int selIndexOfConfiguredXML = SetConfigurationXMLFileCtrlSelectedIndex;
            // Example: with 4 file controls, a requested index of 2 is applied; a requested index
            // of 4 leaves the previous applied index unchanged.
            if (_configXMLFileCtrl.Count > selIndexOfConfiguredXML)
                _configXMLFileCtrlSelIndex = selIndexOfConfiguredXML;

            var vm = cm.GetConfigurationViewModel(ownerWindow, serviceProvider, configuredState);
            if (device == null) return vm;
            cm.LoadConfigurationTree(device);
            return vm;
        }

        /// <summary>
        /// Properties is static and is cleared at the start of each call before the dependencies
        /// are added.
        /// </summary>
        public static List<DependentProperty> GetSettingsFromReaderViaViewModel(IViewModelNotifier viewModel, CurrentDeviceSingleton token)
        {
            // Deep-copies each DependencyItems into a DependentProperty. New lists and new
            // SettingValue objects are built, so Properties shares no lists with the manager.
            ConfigurationManager configManager = ConfigurationManager.GetManager();
            Properties.Clear();
            var configDependencyItems = configManager.GetConfigDependencyItems;
            foreach (DependencyItems dp in configDependencyItems)
            {
                DependentProperty property = new DependentProperty();
                Dictionary<String, List<DependencySubSetting>> pairs = dp.nameAndDependencies;

                foreach (String key in pairs.Keys)
                {
                    List<DependentPropertyItem> items = new List<DependentPropertyItem>();
                    List<DependencySubSetting> subSettings = pairs[key];
                    foreach (DependencySubSetting subSetting in subSettings)
                    {
                        List<SettingValue> values = new List<SettingValue>();

                        foreach (SettingValue value in subSetting.DependentValue)
                        {
                            values.Add( new SettingValue(value.Name, value.Value));
                        }
                        items.Add(new DependentPropertyItem(subSetting.Address, values));
                    }
                    // The dictionary is created only when the first key arrives, so a
                    // DependencyItems with no keys yields a property whose nameAndDependencies is
                    // null.
                    if (property.nameAndDependencies == null)
                        property.nameAndDependencies = new Dictionary<String, List<DependentPropertyItem>>();
                    // Add would throw on a duplicate key, but the keys come from another
                    // dictionary's Keys, so each key is unique.
                    property.nameAndDependencies.Add(key, items);

                }

                Properties.Add(property);
            }
            if (_configXMLFileCtrlSelIndex <= 0) // find match for supported barcode in XML file in the list
                configManager.IsSupportConfigXMLFound(true, CurrentDeviceSingleton.Single.ModelName);

            // All three flags are set before ConfigReaderSelectionChanged runs, so any code
            // reading IsCurrConfigFileStngs during that call sees true. Only that flag is cleared
            // again afterwards.
            isFromReader = true;
            areCurrentFileSettings = true;
            isXMLCurrent = true;
            int totalItems = ConfigXMLFileCtrls.Count;
            // Bounds check on the applied index; for example, with 3 controls, an index of 3 skips
            // the selection change.
            if (_configXMLFileCtrlSelIndex > -1 && _configXMLFileCtrlSelIndex < totalItems && totalItems > 0)
            {
                configManager.ConfigReaderSelectionChanged(ConfigXMLFileCtrls[_configXMLFileCtrlSelIndex].DataContext);
            }
            areCurrentFileSettings = false;
            return Properties;
        }
        public static void ConfigCommandQNotClearBits(string address, string bitValue)
        {
            ConfigurationManager.GetManager().ConfigCommandQNotClearBits(address, bitValue);
        }

        /// <summary>
        /// Gives prefixes keys from 1 up, then continues the same counter for suffixes. For
        /// example, prefixes A,B and suffix C give {1:A, 2:B, 3:C}, so the keys never collide.
        /// </summary>
        public static void SetConfigurationPrefixAndSuffixLists(List<string> prefixSettings, List<string> suffixSettings)
        {
            int tmpInt = 1;
            Dictionary<int, string> tmpPS = new Dictionary<int, string>();

            foreach (string pfix in prefixSettings)
            {
                tmpPS.Add(tmpInt++, pfix);
            }

            foreach (string sfix in suffixSettings)
            {
                tmpPS.Add(tmpInt++, sfix);
            }

            ConfigurationManager.GetManager().ConfigUpdateCurrDicSettings(tmpPS);
        }

        /// <summary>
        /// Checks the address only as a 32-bit hex number. "1F" passes, while "G1", null, or a
        /// value too large for int (such as nine F's) returns an empty string without asking the
        /// manager.
        /// </summary>
        public static string GetDefaultConfigAddressValue(string address)
        {
            try
            {
                int.Parse(address, System.Globalization.NumberStyles.HexNumber);
            }
            catch (Exception)
            {
                return string.Empty;
            }

            return ConfigurationManager.GetManager().GetDefaultConfigAddrValue(address);
        }

        public static string GetCurrentConfigurationAddressValue(string address)
        {
            try
            {
                int.Parse(address, System.Globalization.NumberStyles.HexNumber);
            }
            catch (Exception)
            {
                return string.Empty;
            }

            return ConfigurationManager.GetManager().GetCurrentConfigAddrValue(address);
        }

        /// <summary>
        /// Returns the parsed hex address, e.g. "2d" gives 45. Invalid input also gives 0, so 0 is
        /// ambiguous between "0" and bad input.
        /// </summary>
        public static int GetCurrentConfigurationNAddressValue(string address)
        {
            try
            {
                return int.Parse(address, System.Globalization.NumberStyles.HexNumber);
            }
            catch (Exception)
            {
            }
            return 0;
        }

        public static void CheckForConfigDefPrefixSuffix(TreeViewItem treeNode)
        {
            ConfigurationManager.GetManager().CheckForConfigDefPrefixSuffix(treeNode);
        }

        public static void AddSubConfigNodes(XmlNode node, GroupBox box)
        {
            ConfigurationManager.GetManager().AddSubConfigNodes(node, box);
        }

        public static String RemoveCodeXMLStringsFromURIEncodedPS(String s) {
            return ConfigurationManager.GetManager().RemoveCodeXMLStringsFromURIEncodedPS(s);
        }

        public static void LoadPrefixAndSuffix(List<String> prefixes, List<String> suffixes, bool prefixDoSplit, bool suffixDoSplit, bool loadedFromFile)
        {
            try
            {
                // Both prefix and suffix lists are cleared first, so loading replaces entries
                // instead of appending them. If any step throws, the later steps are skipped; a
                // failure while loading prefixes leaves suffixes empty.
                ConfigClearPSListBoxItems(ConfigPSState.Both);

                ConfigurationManager.GetManager().LoadPrefixFromList(prefixes, prefixDoSplit, suffixDoSplit, loadedFromFile);
                ConfigurationManager.GetManager().LoadSuffixFromList(suffixes, prefixDoSplit, suffixDoSplit, loadedFromFile);
            }
            catch (Exception ee)
            {
                // The method name is appended directly after the exception message, with no
                // separator.
                MessageBox.Show(ee.Message + "LoadPrefixAndSuffix");
            }
        }
    }
}
