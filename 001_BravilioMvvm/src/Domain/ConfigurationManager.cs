/*
 * Builds a WPF configuration editor for a connected reader from XML definition files.
 * LoadConfigurationTree works in two passes: first it scans the program folder and makes one radio
 * button per definition file; once buttons exist, it checks the one matching the reader's model
 * and firmware and hands loading to ConfigurationFactory. ConfigReaderSelectionChanged takes a
 * definition's XML nodes, clears every per-definition collection, and fills a category and
 * subcategory tree. Selecting a node in that tree renders its group boxes. Labels come from a
 * language XML file that is loaded once into docLocale. The register and command parsers turn XML
 * elements into Setting lists and record registers shared by several bit values.
 */
using Bravilio.Mvvm.Configuration;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
using System.Xml;
namespace Bravilio.Mvvm.Domain
{
	public partial class ConfigurationManager : Window
	{
		/// <summary>
		/// Created lazily by GetManager. The constructor is private, so GetManager is the only way
		/// to obtain an instance.
		/// </summary>
		private static ConfigurationManager singleton;

		private int configOutputTabSelectedIndex;

		public string[] ConfigExcepModes = new string[1] { "oCommunicationMode" };

		public string[] ConfigPSDiffTabStrings = new string[0];

		private TreeView ConfigurationTree;

		/// <summary>
		/// Empty until the first GetConfigStringLocale call. A null DocumentElement is the signal
		/// that the language file has not been loaded yet.
		/// </summary>
		private XmlDocument docLocale = new XmlDocument();

		/// <summary>
		/// At the first language load, "en-US" is rewritten to "en". Every later XPath query then
		/// matches culture='en'.
		/// </summary>
		private string UiCulture = "en-US";

		/// <summary>
		/// Maps each tree item to the OuterXml of the category or subcategory element it stands
		/// for. The selection handler reparses this text each time the item is shown.
		/// </summary>
		private Dictionary<TreeViewItem, string> _configurationTreeControls = new Dictionary<TreeViewItem, string>();

		/// <summary>
		/// Keyed by the node's ID attribute. A later group box with the same ID replaces the
		/// earlier one.
		/// </summary>
		private Dictionary<string, GroupBox> _configGroupBoxControls = new Dictionary<string, GroupBox>();

		private Dictionary<string, CurrentControlSetting> _configCurrDisplaySettings = new Dictionary<string, CurrentControlSetting>();

		internal List<DependencyItems> _configDependencyItems = new List<DependencyItems>();

		private Window owner;

		private bool IsCurrConfigFileStngs;

		private bool PrefixDoSplit;

		private bool SuffixDoSplit;

		/// <summary>
		/// Controls checked after the next tree node is rendered. The list is then emptied, so each
		/// entry applies only once.
		/// </summary>
		private List<Control> _initStartUpSelection = new List<Control>();

		private Dictionary<string, DefaultControls> _configXMLDefaultControls = new Dictionary<string, DefaultControls>();

		private Dictionary<string, DefaultControls> _configReaderDefaultControls = new Dictionary<string, DefaultControls>();

		private Dictionary<string, DefaultControls> _configReaderCurrentControls = new Dictionary<string, DefaultControls>();

		private Dictionary<string, List<Control>> _configAllControls = new Dictionary<string, List<Control>>();

		/// <summary>
		/// Register values read from the reader, keyed by numeric address.
		/// GetConfigItemSelectionReg looks them up with addresses parsed from hex text.
		/// </summary>
		private Dictionary<int, string> _regReaderDefaults = new Dictionary<int, string>();

		private Dictionary<int, string> _regReaderCurrent = new Dictionary<int, string>();

		private Dictionary<int, string> _fileDefaultSettings = new Dictionary<int, string>();

		private Dictionary<int, string> _fileSettings = new Dictionary<int, string>();

		private Dictionary<int, string> _fileCommandQDiffStngs = new Dictionary<int, string>();

		private bool ShowConfigChangeMsgBox = true;

		private List<string> configPrefixList = new List<string>();

		private List<string> configSuffixList = new List<string>();

		/// <summary>
		/// When false, reader defaults from _regReaderDefaults replace XML default and bit values
		/// in GetConfigItemSelectionReg.
		/// </summary>
		private bool IsXMLCurrentDefault = true;

		private bool PrefixSelected = true;

		private Dictionary<string, SliderControl> _configSliderDecNMultiplier = new Dictionary<string, SliderControl>();

		/// <summary>
		/// Register address, parsed from hex, mapped to the bit values of all settings that share
		/// that register.
		/// </summary>
		private Dictionary<int, List<string>> _configCombinedBitValues = new Dictionary<int, List<string>>();

		/// <summary>
		/// One radio button per definition file. They share the GroupName "ConfigXML", so checking
		/// one unchecks the rest.
		/// </summary>
		private List<RadioButton> _configXMLFileCtrls = new List<RadioButton>();

		/// <summary>
		/// Index into _configXMLFileCtrls of the chosen definition. -1 means none is chosen.
		/// </summary>
		private int _configXMLFileCtrlSelIndex = -1;

		private Dictionary<int, string> _copyOffileSettings = new Dictionary<int, string>();

		private Dictionary<AdditionalSettings, string> _additionalStngs = new Dictionary<AdditionalSettings, string>();

		private bool DisplayDefault = true;

		private List<ConfigPSListItem> configDefPSList = new List<ConfigPSListItem>();

		private ConfigGetSettingsState GetConfigState;

		private ConfigReaderStngQuery configStngQuery;

		private bool SupportConfigXMLFound;

		private bool IsGetFromReader;

		private bool GetConfigFromReaderInProgress;

		private ConfigReaderDefPSStatus _configDefPSStatus;

		private Dictionary<string, List<Setting>> _configReader8200Settings = new Dictionary<string, List<Setting>>();

		private Dictionary<string, string> _fileSettings8200 = new Dictionary<string, string>();

		private StackPanel configDifferenceFrmDefault;

		private Button ConfigReaderSelection = new Button();

		private List<CodeDevice> _CodeDevice = new List<CodeDevice>();

		private bool _interfaceActionsIsDownloadingConfiguration = false;

		private int SelectedIndex = 0;

		/// <summary>
		/// Set to configDifferenceFrmDefault after a successful CFG load.
		/// </summary>
		public StackPanel SelectedItem
		{
			get;
			private set;
		}

		/// <summary>
		/// The setter replaces the list reference itself rather than copying items into it.
		/// </summary>
		internal List<DependencyItems> GetConfigDependencyItems
		{
			get
			{
				return _configDependencyItems;
			}
			set
			{
				_configDependencyItems = value;
			}
		}

		private ConfigurationManager()
		{
			ConfigurationTree = new TreeView();
			currentViewSelectedItem.Items.Add(configOutputTextFormat);
		}

		/// <summary>
		/// Double-checked creation. The second null test inside the lock stops two threads that
		/// both passed the first test from each building an instance. Both return paths hand back
		/// the same field.
		/// </summary>
		public static ConfigurationManager GetManager()
		{
			if (singleton == null)
			{
				lock (locket)
				{
					if (singleton == null)
					{
						singleton = new ConfigurationManager();
					}
				}
				return singleton;
			}
			return singleton;
		}

		/// <summary>
		/// How many times a configuration query polls for the device's answer before it gives up.
		/// </summary>
		private const int ConfigReplyPolls = 50;

		/// <summary>
		/// Once the device answers, updates the reader's current controls, refreshes the 8200 view,
		/// reloads the prefix and suffix lists, shows the difference panel, and sets a success
		/// status. On timeout, it returns before any of these steps run.
		/// </summary>
		internal async Task LoadReaderConfigSettings8200(int valueNeededForSelectedIndex)
		{
			CodeDevice device = CurrentDeviceSingleton.Single;
			_configXMLFileCtrlSelIndex = valueNeededForSelectedIndex;
			// The flag is raised before "CFG" is sent, so it is already in place when the reply
			// arrives.
			device.GetConfigSettings = true;
			device.TerminalSendData("CFG");
			// Polls the event every 100 ms and yields 200 ms between polls, so the UI thread stays
			// responsive while the device answers "CFG". A device that gives no answer within
			// ConfigReplyPolls polls (about 15 s) ends the wait: the query is reset and nothing
			// is loaded.
			int polls = 0;
			while (!autoEvent.WaitOne(100))
			{
				if (++polls == ConfigReplyPolls)
				{
					configStngQuery = ConfigReaderStngQuery.None;
					device.GetConfigSettings = false;
					return;
				}
				await Task.Delay(200);
			}
			// Query state and the GetConfigSettings flag are reset only after the answer arrives
			// or the wait ends, so incoming data is treated as configuration until then.
			configStngQuery = ConfigReaderStngQuery.None;
			device.GetConfigSettings = false;
			ConfigUpdate8200ReaderCurrentCtrls();
			ConfigUpdateUI8200();
			ConfigurationFactory.LoadPrefixAndSuffix(configPrefixList, configSuffixList, true, true, false);
			SelectedItem = configDifferenceFrmDefault;
			AppStateLabel.Text = ResourceLibrary.LocalResources.MainWindowRes.StausGetConfigSuccess;
		}

		/// <summary>
		/// Passes the DataContext of the first newly selected item, cast to ComboBoxItem, to
		/// ConfigReaderSelectionChanged. An empty selection or another item type throws, and the
		/// message is shown in a box.
		/// </summary>
		private void ConfigReaderSelection_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				ConfigReaderSelectionChanged(((ComboBoxItem)e.AddedItems[0]).DataContext);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// The argument must be an XmlNodeList; the definition radio buttons store that type as
		/// their DataContext. Every per-definition collection is cleared first, so no control,
		/// setting or output line from the previous definition survives.
		/// </summary>
		internal void ConfigReaderSelectionChanged(object dataContext)
		{
			try
			{
				XmlNodeList configNodes = (XmlNodeList)dataContext;
				// Uses CurrentView when it exists; otherwise it falls back to the TreeView made in
				// the constructor.
				if (CurrentView != null)
				{
					ConfigurationTree = CurrentView;
				}
				ConfigurationTree.Items.Clear();
				_configurationTreeControls.Clear();
				ConfigurationOptions.Children.Clear();
				_configGroupBoxControls.Clear();
				_configXMLDefaultControls.Clear();
				_configReaderDefaultControls.Clear();
				_configReaderCurrentControls.Clear();
				_configAllControls.Clear();
				_configSliderDecNMultiplier.Clear();
				currentViewSelectedItem.Items.Clear();
				ConfigClearPSListBoxItems(ConfigPSState.Both);
				_fileDefaultSettings.Clear();
				_fileCommandQDiffStngs.Clear();
				_fileSettings.Clear();
				_configReader8200Settings.Clear();
				foreach (XmlNode categoryNode in configNodes)
				{
					// A substring test: any child element whose name contains "category" becomes a
					// top-level item, and all others are skipped.
					if (categoryNode.Name.Contains("category"))
					{
						TreeViewItem categoryItem = new TreeViewItem();
						// A category without an ID attribute throws here. The exception is caught
						// below and shown together with the method name.
						categoryItem.Header = GetConfigStringLocale(categoryNode.Attributes["ID"].Value, ConfigSettingsLocale.Text, AppendDefChars: false);
						categoryItem.ToolTip = categoryItem.Header;
						categoryItem.Selected += ConfigurationTreeNode_Selected;
						ConfigurationTree.Items.Add(categoryItem);
						_configurationTreeControls.Add(categoryItem, categoryNode.OuterXml);
						XmlNodeList subcategoryNodes = categoryNode.SelectNodes("./subcategory");
						if (subcategoryNodes.Count > 0)
						{
							foreach (XmlNode subcategoryNode in subcategoryNodes)
							{
								TreeViewItem subcategoryItem = new TreeViewItem();
								subcategoryItem.Header = GetConfigStringLocale(subcategoryNode.Attributes["ID"].Value, ConfigSettingsLocale.Text, AppendDefChars: false);
								subcategoryItem.ToolTip = subcategoryItem.Header;
								subcategoryItem.Selected += ConfigurationTreeNode_Selected;
								categoryItem.Items.Add(subcategoryItem);
								_configurationTreeControls.Add(subcategoryItem, subcategoryNode.OuterXml);
								// Each IsSelected assignment raises Selected, so the handler
								// renders that node in turn.
								subcategoryItem.IsSelected = true;
							}
						}
						categoryItem.IsSelected = true;
					}
				}
				// Selecting the first top-level item last decides which content stays on screen
				// after loading.
				if (ConfigurationTree.Items.Count > 0)
				{
					((TreeViewItem)ConfigurationTree.Items[0]).IsSelected = true;
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message + " ConfigReaderSelectionChanged");
			}
		}

		/// <summary>
		/// Skips null and SerialPort8200 devices. A closed or disallowed reader with no model or
		/// firmware is ignored. An allowed reader that has both is marked open and selected.
		/// Missing model or firmware triggers a mode switch off and on, then an info refresh.
		/// </summary>
		public void LoadConfigurationTree(CodeDevice reader)
		{
			try
			{
				if (reader == null)
				{
					return;
				}
				if (reader.DeviceType == CommunicationMode.SerialPort8200)
				{
					return;
				}
				if (!reader.IsOpen || !reader.IsAllowed)
				{
					if (string.IsNullOrEmpty(reader.ModelName) || string.IsNullOrEmpty(reader.ApplicationFirmwareVersion))
					{
						return;
					}
					if (reader.IsAllowed)
					{
						reader.IsOpen = true;
						reader.IsSelected = true;
					}
				}
				if (string.IsNullOrEmpty(reader.ModelName) || string.IsNullOrEmpty(reader.ApplicationFirmwareVersion))
				{
					reader.SwitchMode(DoSwitch: false);
					reader.SwitchMode(DoSwitch: true);
					reader.RefreshReaderInfo();
				}
				if (_configXMLFileCtrls.Count > 0)
				{
					if (reader == null)
					{
						return;
					}
					int selectedIndex = 0;
					// Uses the same "model_firmware" format as the radio button ToolTips built
					// below.
					string modelAndFirmware = reader.ModelName + "_" + reader.ApplicationFirmwareVersion;
					System.Version highestVersion = new System.Version();
					foreach (RadioButton configXMLFileCtrl in _configXMLFileCtrls)
					{
						// An exact model and firmware match wins at once. Setting selectedIndex to -1
						// marks that the button is already checked, so the fallback selection below
						// is skipped.
						if (configXMLFileCtrl.ToolTip.Equals(modelAndFirmware))
						{
							configXMLFileCtrl.IsChecked = true;
							selectedIndex = -1;
							break;
						}
						// A CR900FD reader falls back to a "CR900" definition without comparing
						// versions. A later CR900 button, or a higher version matched in the other
						// branch, overwrites the index.
						if (configXMLFileCtrl.Content.Equals("CR900") && reader.ModelName.Equals("CR900FD"))
						{
							selectedIndex = _configXMLFileCtrls.IndexOf(configXMLFileCtrl);
						}
						else if (configXMLFileCtrl.Content.Equals(reader.ModelName))
						{
							// Takes the ToolTip text after the model name and its underscore. For
							// example, Content "CR900" with ToolTip "CR900_2.1" passes "2.1" to
							// VersionExtensionMethod.
							System.Version version = new System.Version().VersionExtensionMethod(configXMLFileCtrl.ToolTip.ToString().Substring(configXMLFileCtrl.Content.ToString().Length + 1));
							// Keeps the highest version seen for this model. Since highestVersion starts
							// as 0.0, a definition whose version parses no higher than 0.0 is never
							// picked by this branch.
							if (version > highestVersion)
							{
								highestVersion = version;
								selectedIndex = _configXMLFileCtrls.IndexOf(configXMLFileCtrl);
							}
						}
					}
					// With neither an exact nor a model match, selectedIndex stays 0, so the first
					// definition is chosen.
					if (selectedIndex != -1)
					{
						// Assigning true to a button that is already checked raises no Checked
						// event, so in that case the output text tab is cleared here.
						if (_configXMLFileCtrls[selectedIndex].IsChecked == true)
						{
							ConfigRemoveAllFromOutputTextTab(null, true);
						}
						_configXMLFileCtrls[selectedIndex].IsChecked = true;
						_configXMLFileCtrlSelIndex = selectedIndex;
					List<RadioButton> controls = _configXMLFileCtrls;
						ConfigurationFactory.LoadReaderConfigSettings8200(CurrentDeviceSingleton.Single, controls, _configXMLFileCtrlSelIndex);
					}
					// The reader selection stays enabled only while IsCurrConfigFileStngs is set.
					ConfigReaderSelection.IsEnabled = (IsCurrConfigFileStngs ? true : false);
				}
				else
				{
					// Searches the executable's folder and all subfolders. The "conf_cr" test
					// applies to the full path, not just the file name.
					IEnumerable<string> definitionFiles = from @file in Directory.GetFiles(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\", "*.xml", SearchOption.AllDirectories)
						where @file.Contains("conf_cr")
						select @file;
					// Emptied before refilling, so a repeated scan does not add duplicate buttons.
					_configXMLFileCtrls.Clear();
					foreach (string file in definitionFiles)
					{
						XmlDocument xmlDocument = new XmlDocument();
						xmlDocument.Load(file);
						xmlDocument.PreserveWhitespace = false;
						XmlNodeList configNodes = xmlDocument.SelectNodes("/configTab/config");
						// Each file must have /configTab/config with a reader attribute and a
						// fwVersion text. A file missing these throws, the catch shows the
						// message, and the remaining files are not loaded.
						string readerName = xmlDocument.SelectSingleNode("/configTab/config").Attributes["reader"].Value;
						string firmwareVersion = xmlDocument.SelectSingleNode("/configTab/config/fwVersion/text()").Value;
						RadioButton radioButton = new RadioButton();
						radioButton.Content = readerName;
						radioButton.MinWidth = 70.0;
						radioButton.Margin = new Thickness(0.0, 0.0, 0.0, 5.0);
						radioButton.ToolTip = readerName + "_" + firmwareVersion;
						// Stores the child nodes of the first config element as an XmlNodeList,
						// the type ConfigReaderSelectionChanged casts its argument to.
						radioButton.DataContext = configNodes[0].ChildNodes;
						radioButton.GroupName = "ConfigXML";
						radioButton.Checked += ConfigXMLCtrlRdBtnSettingChanged;
						_configXMLFileCtrls.Add(radioButton);
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Loads the language file once. English is read from the program folder as
		/// conf_lang_en.xml; another culture such as "de" is read from a "de-de" subfolder as
		/// conf_lang_de.xml. Returns null on any error or when no text matches.
		/// </summary>
		private string GetConfigStringLocale(string valID, ConfigSettingsLocale IDType = ConfigSettingsLocale.Text, bool AppendDefChars = false)
		{
			try
			{
				if (docLocale.DocumentElement == null)
				{
					string directoryName = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
					if (UiCulture == "en" || UiCulture == "en-US")
					{
						if (UiCulture == "en-US")
						{
							UiCulture = "en";
						}
						docLocale.Load(directoryName + "\\conf_lang_" + UiCulture + ".xml");
					}
					else
					{
						docLocale.Load(directoryName + "\\" + UiCulture + "-" + UiCulture + "\\conf_lang_" + UiCulture + ".xml");
					}
					docLocale.PreserveWhitespace = false;
					docLocale.SelectNodes("/ConfigTabLocalization");
				}
				string xpath = ((IDType != ConfigSettingsLocale.Text) ? ((IDType == ConfigSettingsLocale.OutputText) ? ("//language[@culture='" + UiCulture + "']//*[@ID='" + valID + "']//outputText//text()") : ((IDType == ConfigSettingsLocale.OutputTextChecked) ? ("//language[@culture='" + UiCulture + "']//*[@ID='" + valID + "']//outputTextChecked//text()") : ((IDType == ConfigSettingsLocale.OutputTextUnchecked) ? ("//language[@culture='" + UiCulture + "']//*[@ID='" + valID + "']//outputTextUnchecked//text()") : ((IDType == ConfigSettingsLocale.DefaultText) ? ("//language[@culture='" + UiCulture + "']//*[@ID='" + valID + "']//defaultText//text()") : ((IDType == ConfigSettingsLocale.ToolTip) ? ("//language[@culture='" + UiCulture + "']//*[@ID='" + valID + "']//toolTip//text()") : ("//language[@culture='" + UiCulture + "']//*[@ID='" + valID + "']//text//text()")))))) : ("//language[@culture='" + UiCulture + "']//*[@ID='" + valID + "']//text//text()"));
				XmlNode textNode = docLocale.SelectSingleNode(xpath);
				if (textNode != null)
				{
					if (!AppendDefChars)
					{
						return textNode.Value.Trim();
					}
					// The wrapped form " (text)" starts with a space so it can be appended
					// directly after an existing label.
					return " (" + textNode.Value.Trim() + ")";
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
				return null;
			}
			return null;
		}

		/// <summary>
		/// Builds exactly one Setting from the node's register children or, when there are none,
		/// its command children. Each register takes its address from address text, or failing that
		/// from mnemonic text. Any exception leaves the returned list empty, because the Setting is
		/// added only at the end.
		/// </summary>
		private List<Setting> GetConfigItemSettings(string optionID, string ID, XmlNode node)
		{
			List<Setting> settings = new List<Setting>();
			List<SettingAddrNValues> addrNValues = new List<SettingAddrNValues>();
			try
			{
				XmlNodeList registerNodes = node.SelectNodes("register");
				if (registerNodes.Count == 0)
				{
					registerNodes = node.SelectNodes("command");
				}
				foreach (XmlNode registerNode in registerNodes)
				{
					string address = null;
					XmlNode addressNode = registerNode.SelectSingleNode("address/text()");
					if (addressNode == null)
					{
						addressNode = registerNode.SelectSingleNode("mnemonic/text()");
					}
					if (addressNode != null)
					{
						address = addressNode.Value;
					}
					// Every child except address counts as a value. The query is rerun excluding
					// mnemonic only when that first query finds nothing.
					XmlNodeList valueNodes = registerNode.SelectNodes("*[not(self::address)]");
					if (valueNodes.Count == 0)
					{
						valueNodes = registerNode.SelectNodes("*[not(self::mnemonic)]");
					}
					List<SettingValue> values = new List<SettingValue>();
					foreach (XmlNode valueNode in valueNodes)
					{
						foreach (XmlAttribute attribute in valueNode.Attributes)
						{
							if (attribute.Value.Contains("#"))
							{
								// Text after the first character is read as a decimal number and
								// written back as hex into the XML attribute itself. For example,
								// "#255" becomes "FF", so later reads of the same node see "FF".
								attribute.Value = int.Parse(attribute.Value.Substring(1)).ToString("X");
							}
							// bitRangeValue attributes are stored under the name bitValue.
							// Attributes of matchValue elements take the element name; all others
							// keep their attribute name.
							if (attribute.Name.CompareTo(ConfigSettingsValueType.bitRangeValue.ToString()) == 0)
							{
								values.Add(new SettingValue(ConfigSettingsValueType.bitValue.ToString(), attribute.Value));
							}
							else if (valueNode.Name == "matchValue")
							{
								values.Add(new SettingValue(valueNode.Name, attribute.Value));
							}
							else
							{
								values.Add(new SettingValue(attribute.Name, attribute.Value));
							}
						}
					}
					// The name of the first value element becomes the entry's type. A register
					// with no value children throws here.
					SettingAddrNValues addrNValue = new SettingAddrNValues(address, valueNodes[0].Name, values);
					addrNValues.Add(addrNValue);
				}
				XmlNodeList profileNodes = node.SelectNodes("keyboardProfile");
				List<SettingValue> valOnChange = new List<SettingValue>();
				foreach (XmlNode profileNode in profileNodes)
				{
					string languageName = string.Empty;
					XmlNode languageNode = profileNode.SelectSingleNode("languageName/text()");
					if (languageNode != null)
					{
						languageName = languageNode.Value;
					}
					// The name is always "languageName". When that element is absent, languageNode is
					// null and this line throws.
					valOnChange.Add(new SettingValue(languageNode.ParentNode.Name, languageName));
				}
				Setting setting = new Setting(optionID, ID, addrNValues, valOnChange);
				settings.Add(setting);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
			return settings;
		}

		/// <summary>
		/// Like GetConfigItemSettings, but reads selectionRegister or selectionCommand children. It
		/// makes one entry per defaultValue or defaultBitValue element and drops elements with any
		/// other name. The resulting Setting has no option ID or ID.
		/// </summary>
		private List<Setting> GetConfigItemSelectionReg(XmlNode node, string optionID)
		{
			List<Setting> settings = new List<Setting>();
			List<SettingAddrNValues> addrNValues = new List<SettingAddrNValues>();
			try
			{
				XmlNodeList registerNodes = node.SelectNodes("selectionRegister");
				if (registerNodes.Count == 0)
				{
					registerNodes = node.SelectNodes("selectionCommand");
				}
				foreach (XmlNode registerNode in registerNodes)
				{
					string address = null;
					XmlNode addressNode = registerNode.SelectSingleNode("address/text()");
					if (addressNode == null)
					{
						addressNode = registerNode.SelectSingleNode("mnemonic/text()");
					}
					if (addressNode != null)
					{
						address = addressNode.Value;
					}
					XmlNodeList valueNodes = registerNode.SelectNodes("*[not(self::address)]");
					if (valueNodes.Count == 0)
					{
						valueNodes = registerNode.SelectNodes("*[not(self::mnemonic)]");
					}
					foreach (XmlNode valueNode in valueNodes)
					{
						List<SettingValue> values = new List<SettingValue>();
						foreach (XmlAttribute attribute in valueNode.Attributes)
						{
							if (attribute.Value.Contains("#"))
							{
								attribute.Value = int.Parse(attribute.Value.Substring(1)).ToString("X");
							}
							// A defaultValue attribute is stored under the name "value".
							if (attribute.Name.CompareTo(ConfigSettingsValueType.defaultValue.ToString()) == 0)
							{
								// When reader defaults replace the XML defaults, the default value
								// for this hex address comes from the reader. A key that is not
								// hex text keeps the XML value.
								if (!IsXMLCurrentDefault && int.TryParse(address, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int defRegAddr) && _regReaderDefaults.ContainsKey(defRegAddr))
								{
									values.Add(new SettingValue(ConfigSettingsValueType.value.ToString(), _regReaderDefaults[defRegAddr]));
								}
								else
								{
									values.Add(new SettingValue(ConfigSettingsValueType.value.ToString(), attribute.Value));
								}
							}
							else
							{
								// Writes the reader default into the XML attribute itself, so the
								// node keeps the reader value after this call.
								if (attribute.Name.CompareTo(ConfigSettingsValueType.bitValue.ToString()) == 0 && !IsXMLCurrentDefault && int.TryParse(address, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int bitRegAddr) && _regReaderDefaults.ContainsKey(bitRegAddr))
								{
									attribute.Value = _regReaderDefaults[bitRegAddr];
								}
								values.Add(new SettingValue(attribute.Name, attribute.Value));
							}
						}
						switch (valueNode.Name)
						{
						case "defaultValue":
							addrNValues.Add(new SettingAddrNValues(address, ConfigSettingsValueType.value.ToString(), values));
							break;
						case "defaultBitValue":
							addrNValues.Add(new SettingAddrNValues(address, ConfigSettingsValueType.bitCommand.ToString(), values));
							break;
						}
					}
				}
				XmlNodeList selectionFileNodes = node.SelectNodes("selectionFile");
				List<SettingValue> selectionFileValues = new List<SettingValue>();
				foreach (XmlNode selectionFileNode in selectionFileNodes)
				{
					string languageName = string.Empty;
					XmlNode languageNode = selectionFileNode.SelectSingleNode("languageName/text()");
					if (languageNode != null)
					{
						languageName = languageNode.Value;
					}
					selectionFileValues.Add(new SettingValue(languageNode.ParentNode.Name, languageName));
				}
				Setting setting = new Setting(null, null, addrNValues, selectionFileValues);
				settings.Add(setting);
				// Runs only after every entry is built, so registers shared across the whole node
				// are found.
				ConfigCheckForCombinedBitValues(addrNValues);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
			return settings;
		}

		/// <summary>
		/// Records registers that appear in more than one entry. For three entries at "1A" with bit
		/// values a, b and c, the pairs (0,1), (0,2) and (1,2) fill key 26 with a, b, c, c. The
		/// dictionary is never cleared here, so later calls with the same address keep appending.
		/// An entry with no bitValue throws, and the error is shown in a box.
		/// </summary>
		private void ConfigCheckForCombinedBitValues(List<SettingAddrNValues> LstStngAddrNvals)
		{
			try
			{
				if (LstStngAddrNvals.Count <= 1)
				{
					return;
				}
				for (int i = 0; i < LstStngAddrNvals.Count; i++)
				{
					for (int j = i + 1; j < LstStngAddrNvals.Count; j++)
					{
						if (!(LstStngAddrNvals[i].Address == LstStngAddrNvals[j].Address))
						{
							continue;
						}
						if (!_configCombinedBitValues.ContainsKey(int.Parse(LstStngAddrNvals[i].Address, NumberStyles.HexNumber)))
						{
							List<string> value = new List<string>
							{
								LstStngAddrNvals[i].Values.Find((SettingValue x) => x.Name == "bitValue").Value
							};
							_configCombinedBitValues.Add(int.Parse(LstStngAddrNvals[i].Address, NumberStyles.HexNumber), value);
						}
						_configCombinedBitValues[int.Parse(LstStngAddrNvals[j].Address, NumberStyles.HexNumber)].Add(LstStngAddrNvals[j].Values.Find((SettingValue x) => x.Name == "bitValue").Value);
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message + " ConfigCheckForCombinedBitValues");
			}
		}

		/// <summary>
		/// A membership test: true only when the address has a list holding this exact string, so
		/// repeated values in the list make no difference.
		/// </summary>
		private bool IsConfigCombinedBitValue(int address, string bitValue)
		{
			try
			{
				if (_configCombinedBitValues.ContainsKey(address))
				{
					foreach (string item in _configCombinedBitValues[address])
					{
						if (item == bitValue)
						{
							return true;
						}
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message + " ConfigIsCombinedBitValue");
			}
			return false;
		}

		/// <summary>
		/// A header equal to the localized prefix-and-suffix resource shows that view instead of
		/// the options. The dictionary lookup runs before the IsSelected test, so an item missing
		/// from _configurationTreeControls throws and is reported. Items that are not selected
		/// leave the current options untouched.
		/// </summary>
		private void ConfigurationTreeNode_Selected(object sender, RoutedEventArgs e)
		{
				try
				{
					TreeViewItem treeViewItem = (TreeViewItem)sender;
					if (treeViewItem.Header.ToString().CompareTo(ResourceLibrary.LocalResources.MainWindowRes.ConfigCustomPrefixNSuffix) == 0)
					{
						ConfigurationOptionsView.Visibility = Visibility.Collapsed;
						PrefixAndSuffixView.Visibility = Visibility.Visible;
						CheckForConfigDefPrefixSuffix(treeViewItem);
					}
					else
					{
						PrefixAndSuffixView.Visibility = Visibility.Collapsed;
						ConfigurationOptionsView.Visibility = Visibility.Visible;
						string nodeXml = _configurationTreeControls[treeViewItem];
						if (!treeViewItem.IsSelected)
						{
							return;
						}
						ConfigurationOptions.Children.Clear();
						if (nodeXml.Length > 0)
						{
							XmlDocument xmlDocument = new XmlDocument();
							xmlDocument.Load(new StringReader(nodeXml));
							// Picks the groupBox children of the reparsed root. A single GroupBox
							// instance is reused for all of them, with its name reset to "Top"
							// before each one.
							XmlNodeList groupBoxNodes = xmlDocument.SelectNodes("/" + xmlDocument.DocumentElement.Name + "/groupBox");
							GroupBox groupBox = new GroupBox();
							groupBox.Margin = new Thickness(0.0, 0.0, 0.0, 6.0);
							foreach (XmlNode groupBoxNode in groupBoxNodes)
							{
								groupBox.Name = "Top";
								if (groupBoxNode.Attributes.Count > 0 && groupBoxNode.Attributes["groupBoxName"] != null)
								{
									groupBox.Name = groupBoxNode.Attributes["groupBoxName"].Value;
								}
								ConfigurationFactory.AddSubConfigNodes(groupBoxNode, groupBox);
							}
						}
						// Startup selections are applied after the group boxes are added, then
						// cleared, so they take effect on the first rendered node only.
						foreach (Control startUpControl in _initStartUpSelection)
						{
							if (startUpControl is CheckBox)
							{
								((CheckBox)startUpControl).IsChecked = true;
							}
							else if (startUpControl is RadioButton)
							{
								((RadioButton)startUpControl).IsChecked = true;
							}
						}
						_initStartUpSelection.Clear();
					}
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message);
				}
		}

		/// <summary>
		/// When no group box is passed in, one is created from the node's groupBoxName and ID
		/// attributes, with localized header and tooltip. Either way, the box is stored under the
		/// node's ID, replacing any earlier box with that ID.
		/// </summary>
		internal void AddSubConfigNodes(XmlNode node, GroupBox groupOptions)
		{
			try
			{
				if (groupOptions == null)
				{
					groupOptions = new GroupBox();
					groupOptions.Name = node.Attributes["groupBoxName"].Value;
					groupOptions.Header = GetConfigStringLocale(node.Attributes["ID"].Value, ConfigSettingsLocale.Text, AppendDefChars: false);
					groupOptions.ToolTip = GetConfigStringLocale(node.Attributes["ID"].Value, ConfigSettingsLocale.ToolTip, AppendDefChars: false);
					groupOptions.Margin = new Thickness(0.0, 0.0, 0.0, 6.0);
				}
				AddSubConfigGroupBoxNodes(node, groupOptions);
				_configGroupBoxControls[node.Attributes["ID"].Value] = groupOptions;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}
	}
}
