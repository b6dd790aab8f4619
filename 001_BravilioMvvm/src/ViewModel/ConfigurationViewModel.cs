using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Bravilio.Mvvm.Domain;
using Bravilio.Mvvm.VMDomain;
using ConfigDependencyType = Bravilio.Mvvm.Domain.ConfigurationFactory.DependentPropertyType;
using ConfigListItem = Bravilio.Mvvm.Domain.ConfigurationManager.ConfigListItem;
using ResourceLibrary.Brand.Properties;
using Bravilio.Mvvm.Configuration;
using System.Windows.Controls;
using System.Xml;
using System.Windows;
using System.Collections.ObjectModel;
using LocalResources = ResourceLibrary.LocalResources;
using System.IO;
using System.Reflection;
using System.Windows.Threading;
using System.ComponentModel;
using System.Threading;
using Bravilio.Mvvm.ViewModel;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Xml.XPath;

namespace Bravilio.Mvvm.ViewModel
{
  public partial class ConfigurationViewModel : ViewModelBase<ConfigurationViewModel>
  {
    /// <summary>
    /// Groups the prefix/suffix table entries. The NP, Sym and KC properties each expose one group,
    /// and BinaryKeyBoardChars entries are reached only through lookups on the whole table.
    /// </summary>
    public enum PSCategory
    {
      NonPrintable,
      Symbols,
      KeyBoardChars,
      BinaryKeyBoardChars,
    }

    /// <summary>
    /// Key type of the prefix/suffix table. It keeps default reference equality, so a dictionary
    /// lookup finds an entry only with the very object created in GetConfigPSDictionaryItems, never
    /// with an equal copy.
    /// </summary>
    public class PrefixSuffix
    {
      /// <summary>
      /// Text the entry was created with, such as "CR" or "!"; ConfigPrefixSuffix finds the Space
      /// entry by this text and its category.
      /// </summary>
      public string DisplayString
      {
        get;
        set;
      }

      /// <summary>
      /// Text shown for the entry in the output-format list; GetPSDicKey builds it, for example
      /// "&lt;CR&gt;" for a bracketed entry and "!" for an unbracketed one.
      /// </summary>
      public string DicKeyString
      {
        get;
        set;
      }

      public PSCategory PScategory
      {
        get;
        set;
      }
    }

    /// <summary>
    /// Static, so every instance shares it. TerminalDataConfig sets it when a reply arrives during
    /// a configuration read, and the polling loops in LoadReaderConfigSettings and LoadReaderPS
    /// consume it; being auto-reset, each Set releases a single WaitOne.
    /// </summary>
    private static AutoResetEvent ConfigAutoEvent = new AutoResetEvent(false);
    /// <summary>
    /// Replaced by AssignViewOwner and used as the owner of the dialog in ShowDialog.
    /// </summary>
    Window ownerWindow = new Window();
    /// <summary>
    /// Dispatcher of the thread that built the view model; DeviceSelectionChanged checks access
    /// against it to decide whether to marshal to the UI thread.
    /// </summary>
    Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
    CodeDeviceViewModel CodeDeviceVM = null;
    CodeDevice CurrentDevice;
    /// <summary>
    /// Index in ConfigXMLFileCtrls of the chosen configuration file; -1 until a radio button is
    /// checked or a model match sets it, and CheckIfCurrentModelMatchTree treats any negative value
    /// as no file.
    /// </summary>
    private int _configXMLFileCtrlSelIndex = -1;
    /// <summary>
    /// Localized strings document, loaded on the first GetConfigStringLocale call and reused by
    /// every later call.
    /// </summary>
    private XmlDocument docLocale = new XmlDocument();
    /// <summary>
    /// Maps each tree node to the OuterXml of its category or subcategory element;
    /// ConfigurationTreeNode_Selected reparses that text to build the node's group boxes.
    /// </summary>
    private Dictionary<TreeViewItem, String> _configurationTreeControls = new Dictionary<TreeViewItem, string>();
    private ObservableCollection<TreeViewItem> _ConfigurationTree = new ObservableCollection<TreeViewItem>();
    private System.Windows.Visibility _ConfigGetStngsVisibility;
    private int _ConfigListSelectedIndex = -1;
    private int _ConfigPSListSelectedIndex;
    List<string> configPrefixList = new List<string>();
    List<string> configSuffixList = new List<string>();
    private string _CurrentConfigStngLabel = LocalResources.MainWindowRes.ConfigurationCurrentConfiglabel;

    /// <summary>
    /// Culture code used both in the locale XPath and in the path of the locale file; the main
    /// constructor replaces it with the device view model's value.
    /// </summary>
    string UiCulture = "en-US";

    /// <summary>
    /// Controls whose XML default marks them as initially chosen. ConfigurationTreeNode_Selected
    /// checks them after building a node and then empties the list, and
    /// ConfigUpdateDifferencesFromDefault ignores events from controls still in it, so these
    /// initial checks add no difference rows.
    /// </summary>
    List<Control> _initStartUpSelection = new List<Control>();
    /// <summary>
    /// Group boxes cached by their XML ID, so selecting a tree node again re-adds the same controls
    /// with their state instead of rebuilding them.
    /// </summary>
    Dictionary<string, GroupBox> _configGroupBoxControls = new Dictionary<string, GroupBox>();

    /// <summary>
    /// Option ID to the item chosen for that option and its address entries. Control events keep it
    /// current, ConfigSettingsValueCompare reads it to evaluate dependencies, and
    /// GetModifiedMnemonicSettings turns it into the values sent or saved.
    /// </summary>
    Dictionary<string, CurrentControlSetting> _configCurrDisplaySettings = new Dictionary<string, CurrentControlSetting>();
    /// <summary>
    /// Option ID to the control the XML marks as default, with an int: 1 or 0 for check boxes and
    /// radio buttons, the start value for sliders, and 0 for the default combo box item. It decides
    /// which options are tracked in the differences list and what a reset restores.
    /// </summary>
    Dictionary<string, DefaultControls> _configXMLDefaultControls = new Dictionary<string, DefaultControls>();
    /// <summary>
    /// Option ID to every control generated for it (combo box items, radio buttons, one check box
    /// or one slider), plus the "CommNoChange" key for the extra radio button; the reader and file
    /// update passes walk this dictionary.
    /// </summary>
    Dictionary<string, List<Control>> _configAllControls = new Dictionary<string, List<Control>>();
    /// <summary>
    /// Selection-register settings per option ID, as parsed by GetConfigItemSelectionReg.
    /// </summary>
    Dictionary<string, List<Setting>> _configReader8200Settings = new Dictionary<string, List<Setting>>();
    /// <summary>
    /// Dependency rules collected by ParseConfigDependency. A tree rebuild appends to it again, so
    /// callers clear it before rebuilding.
    /// </summary>
    List<DependencyItems> _configDependencyItems = new List<DependencyItems>();
    /// <summary>
    /// Per slider option, whether stored values are read as hex and the factor between the slider
    /// position and the stored value.
    /// </summary>
    Dictionary<string, SliderControl> _configSliderDecNMultiplier = new Dictionary<string, SliderControl>();

    /// <summary>
    /// Tables keyed by integer address; GetCurrentConfigAddrValue and GetDefaultConfigAddrValue
    /// parse a hex address string to look them up, so "1A" looks up key 26.
    /// </summary>
    Dictionary<int, string> _regReaderCurrent = new Dictionary<int, string>();
    Dictionary<int, string> _fileDefaultSettings = new Dictionary<int, string>();
    Dictionary<int, string> _fileSettings = new Dictionary<int, string>();
    Dictionary<string, string> _fileSettings8200 = new Dictionary<string, string>();
    /// <summary>
    /// Option ID to the control that matches the reader's reported value, with 1 or 0 for selected
    /// or the slider value; CheckNAddToDifferencesTab restores dependent controls from it when they
    /// become visible or enabled again.
    /// </summary>
    Dictionary<string, DefaultControls> _configReaderCurrentControls = new Dictionary<string, DefaultControls>();
    /// <summary>
    /// Raw text of the last reader reply received outside a prefix/suffix query;
    /// RetrieveConfigStngs8200 extracts values from it by address.
    /// </summary>
    string CR82xxConfigCMDResponse = string.Empty;

    /// <summary>
    /// Each call builds a new dictionary with only the NonPrintable entries. The keys are the same
    /// objects as in DicPrefixSuffix, so an entry bound from here is found again by
    /// AddConfigPSItem.
    /// </summary>
    public Dictionary<PrefixSuffix, string> DicPrefixSuffixNP
    {
      get
      {
        return DicPrefixSuffix.Where(x => x.Key.PScategory == PSCategory.NonPrintable).ToDictionary(dict => dict.Key, dict => dict.Value);
      }
    }

    /// <summary>
    /// Same filtering as above for the Symbols entries, sharing the key objects of DicPrefixSuffix.
    /// </summary>
    public Dictionary<PrefixSuffix, string> DicPrefixSuffixSym
    {
      get
      {
        return DicPrefixSuffix.Where(x => x.Key.PScategory == PSCategory.Symbols).ToDictionary(dict => dict.Key, dict => dict.Value);
      }
    }

    /// <summary>
    /// Same filtering for the KeyBoardChars entries, which include the digits and the keyboard
    /// keys.
    /// </summary>
    public Dictionary<PrefixSuffix, string> DicPrefixSuffixKC
    {
      get
      {
        return DicPrefixSuffix.Where(x => x.Key.PScategory == PSCategory.KeyBoardChars).ToDictionary(dict => dict.Key, dict => dict.Value);
      }
    }

    /// <summary>
    /// Full prefix/suffix table, filled once in the constructor; parsing of reader and file strings
    /// searches all of its values, whatever the category.
    /// </summary>
    private Dictionary<PrefixSuffix, string> DicPrefixSuffix
    {
      get;
      set;
    }

    public ConfigFileChooserViewModel ConfigFileChooserVM { get; set; }

    /// <summary>
    /// While false, ConfigUpdateDifferencesFromDefault adds no rows; it is switched off around
    /// programmatic resets and restored to true afterwards.
    /// </summary>
    private bool DisplayDefault = true;
    /// <summary>
    /// Whether CheckForConfigTabChanges asks before discarding changes. SaveConfigurationFile
    /// clears it, and any later change sets it again.
    /// </summary>
    private bool ShowConfigChangeMsgBox = true;
    private bool PrefixSelected = true; // for selecting DataGrid item in output format tab (prefix or suffix)

    /// <summary>
    /// Filled by LoadConfigPSDefaults with the three header texts in the order prefix, decode data,
    /// suffix; index 1 and index 2 are used to place and move items around the headers.
    /// </summary>
    public string[] ConfigPSDefualts = new string[] { };
    /// <summary>
    /// Option ID of the one option handled apart: it gets a "No Change" radio button, never
    /// receives a default and is skipped when reader or file values are applied.
    /// </summary>
    public string[] ConfigExcepModes = new string[] { "oCommunicationMode" };
    /// <summary>
    /// Filled by LoadConfigPSDefaults with the prefix and suffix labels that start the two summary
    /// rows in the differences list.
    /// </summary>
    public string[] ConfigPSDiffTabStrings = new string[] { };

    public ConfigurationViewModel(CodeDeviceViewModel codeDeviceViewModel, WpfDialogService dialogService)
    {
      this.CodeDeviceVM = codeDeviceViewModel;
      this.CurrentDevice = codeDeviceViewModel.CurrentDevice;
      this.UiCulture = codeDeviceViewModel.UiCulture;
      this.wpfDialogService = dialogService;

      // handles device change event
      CodeDeviceVM.DeviceSelectionPropertyChanged += new PropertyChangedEventHandler(DeviceSelectionChanged);
      ConfigXMLFileCtrls =
        new List<RadioButton>();
      ConfigListItems =
        new ObservableCollection<ConfigListItem>();
      ConfigPSListItems =
        new ObservableCollection<ConfigPSListItem>();
      ConfigurationOptions =
        new ObservableCollection<Control>();

      // The command parameter is matched against localized resource strings in
      // OnConfigurationCommands, so the view has to pass the same resource text.
      ConfigurationCommands = new RelayCommand<string>((param) =>
      {
        OnConfigurationCommands((string)param);
      }
      );

      ConfigurationPSCommands = new RelayCommand<PrefixSuffix>((param) =>
      {
        OnConfigurationPSCommands((PrefixSuffix)param);
      }
      );

      ConfigListItems.CollectionChanged += ConfigListItems_CollectionChanged;
      ConfigPSListItems.CollectionChanged += ConfigPSListItems_CollectionChanged;

      // reset the order of populating the elements in the output format list
      this.SelectedConfigTab = ConfigTabItems.configDifferenceFrmDefault;
      // Built before the tree is loaded, so any later prefix/suffix parsing already has the table.
      this.DicPrefixSuffix = GetConfigPSDictionaryItems();

      // load the Configuration Tree
      LoadConfigurationTree(this.CurrentDevice);
      // Runs after the CollectionChanged handlers are attached: each header row added there runs
      // UpdatePSListToDifferenceTab, which reads the label array that LoadConfigPSDefaults fills
      // before its first add. At this point ConfigXMLFileCtrls is still empty, so the
      // LoadConfigurationTree call above has only scanned for files and built the radio buttons
      // passed to the chooser.
      this.LoadConfigPSDefaults();
      ConfigFileChooserVM = new ConfigFileChooserViewModel(ConfigXMLFileCtrls);

      ConfigFileChooserVM.OnOK += ConfigFileChooserOnOK;
    }

    private void ConfigListItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      ConfigCollectionsChanged(e, false);
    }

    private void ConfigPSListItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      ConfigCollectionsChanged(e, true);
    }

    /// <summary>
    /// ItemsCount is true when either list has content, with the bold header rows of the
    /// prefix/suffix list not counted.
    /// </summary>
    private void ConfigCollectionsChanged(NotifyCollectionChangedEventArgs e, bool PSUpdate = false)
    {
      var listOfPS = ConfigPSListItems.Where(i => i.PSFontWeight != "Bold").ToList();
      ItemsCount = (listOfPS.Count > 0 || ConfigListItems.Count > 0);

      if (PSUpdate)
      {
        if (e.Action == NotifyCollectionChangedAction.Remove)
        {
          // Resetting to -1 first makes the next assignment raise PropertyChanged even when the
          // index is unchanged. The new index stays on the removed position, or moves to the one
          // before it when the last row went: with 5 rows and row 4 removed, Count 4 is not above
          // 4, so 3 is selected.
          ConfigPSListSelectedIndex = -1;
          ConfigPSListSelectedIndex = ConfigPSListItems.Count > e.OldStartingIndex ? e.OldStartingIndex : e.OldStartingIndex - 1;
        }

        // Every change of the prefix/suffix list rewrites its two summary rows in the differences
        // list.
        UpdatePSListToDifferenceTab();
      }
      else
      {
        CanDeleteAllItems = ConfigListItems.Count() > 0;
      }
    }

    /// <summary>
    /// The event may arrive on another thread. Work that touches controls runs directly when the
    /// dispatcher captured at construction is the current one, otherwise through Invoke on the
    /// application dispatcher, which blocks until it is done.
    /// </summary>
    private void DeviceSelectionChanged(object sender, PropertyChangedEventArgs e)
    {
      this.CurrentDevice = sender as CodeDevice;

      if (dispatcher.CheckAccess())
      {
        DeviceChangeActivities();
      }
      else
      {
        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
        {
          DeviceChangeActivities();
        }));
      }
    }

    private void DeviceChangeActivities()
    {
      // The assignment sets ValidReader to whether a device is present and is in neither USB
      // keyboard mode, and the if tests that same value; only then is a file for the model looked
      // for, without changing the chosen file.
      if (ValidReader = (this.CurrentDevice != null && this.CurrentDevice.DeviceType != CommunicationMode.UsbKeyboard && this.CurrentDevice.DeviceType != CommunicationMode.UsbKeyboardBaseStation))
      {
        IsSupportConfigXMLFound(false);
      }

      CheckIfCurrentModelMatchTree();
    }

    /// <summary>
    /// Used for model comparison; the collections, commands and tree are built only by the first
    /// constructor.
    /// </summary>
    public ConfigurationViewModel(ModelDifferenceObject modelDifferenceObject, WpfDialogService wpfDialogService)
    {
      this.modelDifferenceObject = modelDifferenceObject;
      this.wpfDialogService = wpfDialogService;
      if (null == this.Owner)
      {
        this.Owner = ConfigurationManager.GetManager();
      }
    }

    /// <summary>
    /// Keeps only the comparison object; no dialog service or owner is set.
    /// </summary>
    public ConfigurationViewModel(ModelDifferenceObject modelDifferenceObject)
    {
      this.modelDifferenceObject = modelDifferenceObject;
    }

    /// <summary>
    ///     Contain the details of the files should be compared and diplay difference as a list
    /// </summary>
    private ModelDifferenceObject modelDifferenceObject;

    WpfDialogService wpfDialogService;

    /// <summary>
    /// Set only through AssignViewOwner; most catch blocks report their errors through it.
    /// </summary>
    private IDialogService dialogService;

    public ObservableCollection<ConfigListItem> ConfigListItems { get; set; }
    public ObservableCollection<ConfigPSListItem> ConfigPSListItems { get; set; }

    public int ConfigListSelectedIndex
    {
      get
      {
        return _ConfigListSelectedIndex;
      }
      set
      {
        if (value != _ConfigListSelectedIndex)
        {
          _ConfigListSelectedIndex = value;
          OnPropertyChanged("ConfigListSelectedIndex");
          // Deleting one difference row is enabled only while a row is selected.
          CanDeleteItems = value >= 0;
        }
      }
    }

    public int ConfigPSListSelectedIndex
    {
      get
      {
        return _ConfigPSListSelectedIndex;
      }
      set
      {
        if (value != _ConfigPSListSelectedIndex)
        {
          _ConfigPSListSelectedIndex = value;
          OnPropertyChanged("ConfigPSListSelectedIndex");

          // A negative index, meaning no selection, skips the update of the move and delete
          // buttons and of the active prefix/suffix side.
          if (value >= 0)
          {
            ChangingSelectedItemInOutputPSTab();
          }
        }
      }
    }

    public ObservableCollection<Control> ConfigurationOptions { get; set; }

    public List<RadioButton> ConfigXMLFileCtrls { get; set; }

    public ObservableCollection<TreeViewItem> ConfigurationTree
    {
      get { return _ConfigurationTree; }
      set
      {
        if (value != _ConfigurationTree)
        {
          _ConfigurationTree = value;
          OnPropertyChanged("ConfigurationTree");
        }
      }
    }

    public System.Windows.Visibility ConfigGetStngsVisibility
    {
      get
      {
        return _ConfigGetStngsVisibility;
      }
      set
      {
        if (value != _ConfigGetStngsVisibility)
        {
          _ConfigGetStngsVisibility = value;
          OnPropertyChanged("ConfigGetStngsVisibility");
        }
      }
    }

    private ConfigTabItems SelectedConfigTab { get; set; }

    /// <summary>
    /// Converts between the view's tab index and ConfigTabItems; each change recomputes the delete
    /// buttons for the list now shown.
    /// </summary>
    public int SelectedConfigTabIndex
    {
      get
      {
        return (int)SelectedConfigTab;
      }
      set
      {
        if (((int)SelectedConfigTab != value))
        {
          SelectedConfigTab = (ConfigTabItems)value;
          OnPropertyChanged("SelectedConfigTabIndex");
          UpdateDeleteButtonStatus();
        }
      }
    }

    public bool ValidReader
    {
      get
      {
        return _ValidReader;
      }
      set
      {
        if (value != _ValidReader)
        {
          _ValidReader = value;
          OnPropertyChanged("ValidReader");
        }
      }
    }

    public bool ItemsCount
    {
      get
      {
        return _ItemsCount;
      }
      set
      {
        if (value != _ItemsCount)
        {
          _ItemsCount = value;
          OnPropertyChanged("ItemsCount");
        }
      }
    }

    public bool IsTreeMatchCurrentReaderModel
    {
      get
      {
        return _IsTreeMatchCurrentReaderModel;
      }
      set
      {
        if (value != _IsTreeMatchCurrentReaderModel)
        {
          _IsTreeMatchCurrentReaderModel = value;
          OnPropertyChanged("IsTreeMatchCurrentReaderModel");
        }
      }
    }

    public String CurrentConfigStngLabel
    {
      get { return _CurrentConfigStngLabel; }
      set
      {
        if (value != _CurrentConfigStngLabel)
        {
          _CurrentConfigStngLabel = value;
          OnPropertyChanged("CurrentConfigStngLabel");
        }
      }
    }

    private string _ConfigFreeTextField;
    public string ConfigFreeTextField
    {
      get { return _ConfigFreeTextField; }
      set
      {
        if (value != _ConfigFreeTextField)
        {
          _ConfigFreeTextField = value;
          OnPropertyChanged("ConfigFreeTextField");
        }
      }
    }

    private bool _CanMoveUpDown;
    public bool CanMoveUpDown
    {
      get { return _CanMoveUpDown; }
      set
      {
        if (value != _CanMoveUpDown)
        {
          _CanMoveUpDown = value;
          OnPropertyChanged("CanMoveUpDown");
        }
      }
    }

    private bool _CanDeleteItems;
    public bool CanDeleteItems
    {
      get { return _CanDeleteItems; }
      set
      {
        if (value != _CanDeleteItems)
        {
          _CanDeleteItems = value;
          OnPropertyChanged("CanDeleteItems");
        }
      }
    }

    private bool _CanDeleteAllItems;
    public bool CanDeleteAllItems
    {
      get { return _CanDeleteAllItems; }
      set
      {
        if (value != _CanDeleteAllItems)
        {
          _CanDeleteAllItems = value;
          OnPropertyChanged("CanDeleteAllItems");
        }
      }
    }

    private bool _ValidReader;
    private bool _ItemsCount;

    private bool IsCurrConfigFileStngs = false;

    private bool _IsTreeMatchCurrentReaderModel;

    private bool _ReaderOperation;
    public bool ReaderOperation
    {
      get
      {
        return _ReaderOperation;
      }

      set
      {
        if (value != _ReaderOperation)
        {
          _ReaderOperation = value;
          OnPropertyChanged("ReaderOperation");
        }
      }
    }

    private bool _SupportConfigXMLFound;
    public bool SupportConfigXMLFound
    {
      get { return _SupportConfigXMLFound; }
      set
      {
        if (value != _SupportConfigXMLFound)
        {
          _SupportConfigXMLFound = value;
          OnPropertyChanged("SupportConfigXMLFound");
        }
      }
    }

    private System.Windows.Visibility _TabVisibility;
    public System.Windows.Visibility TabVisibility
    {
      get
      {
        return _TabVisibility;
      }
      set
      {
        if (value != _TabVisibility)
        {
          _TabVisibility = value;
          OnPropertyChanged("TabVisibility");
        }
      }
    }

    public ConfigurationManager Owner { get; internal set; }

    public ICommand ConfigurationCommands { get; private set; }

    public ICommand ConfigurationPSCommands { get; private set; }

    public List<RadioButton> SetConfigurationXML { get; internal set; }

    public bool OkIsEnabled { get; internal set; }

    public bool LoadingInitialConfiguration { get; internal set; }

    /// <summary>
    /// The first provider given is kept; later calls only replace the owner window.
    /// </summary>
    internal void AssignViewOwner(Window ownerWindow, IDialogService provider)
    {
      if (null == this.dialogService)
      {
        this.dialogService = provider;
      }

      this.ownerWindow = ownerWindow;
    }

    public Visibility ConfigPrefixAndSuffixView { get; set; }

    /// <summary>
    /// Returns false without showing anything while the initial configuration is loading; otherwise
    /// shows through the dialog service with the assigned owner and returns true.
    /// </summary>
    internal System.Nullable<bool> ShowDialog()
    {
      if (LoadingInitialConfiguration)
      {
        return false;
      }

      dialogService.Owner = ownerWindow;

      dialogService.Show("Showing Configuration Settings");
      return true;
    }

    #region Prefix and Suffix

    /// <summary>
    /// Builds the fixed prefix/suffix table. Each key is a new PrefixSuffix, so the table is built
    /// once and its key objects are reused for every lookup. Values are the code strings written
    /// into the output format; the BinaryKeyBoardChars entries take the keyboard and digit codes of
    /// other entries as their display strings, and ConfigParsePSEachString8200 matches codes
    /// against the values of all categories.
    /// </summary>
    internal static Dictionary<PrefixSuffix, string> GetConfigPSDictionaryItems()
    {
      var DicPrefixSuffixT = new Dictionary<PrefixSuffix, string>()
        {
          {GetPSDicKey("NULL", PSCategory.NonPrintable), "00"},
          {GetPSDicKey("SOH", PSCategory.NonPrintable), "01"},
          {GetPSDicKey("STX", PSCategory.NonPrintable), "02"},
          {GetPSDicKey("ETX", PSCategory.NonPrintable), "03"},
          {GetPSDicKey("EOT", PSCategory.NonPrintable), "04"},
          {GetPSDicKey("ENQ", PSCategory.NonPrintable), "05"},
          {GetPSDicKey("ACK", PSCategory.NonPrintable), "06"},
          {GetPSDicKey("BEL", PSCategory.NonPrintable), "07"},
          {GetPSDicKey("BS", PSCategory.NonPrintable), "08"},
          {GetPSDicKey("TAB", PSCategory.NonPrintable), "09"},
          {GetPSDicKey("LF/NL", PSCategory.NonPrintable), "0A"},
          {GetPSDicKey("VT", PSCategory.NonPrintable), "0B"},
          {GetPSDicKey("FF/NP", PSCategory.NonPrintable), "0C"},
          {GetPSDicKey("CR", PSCategory.NonPrintable), "0D"},
          {GetPSDicKey("SO", PSCategory.NonPrintable), "0E"},
          {GetPSDicKey("SI", PSCategory.NonPrintable), "0F"},
          {GetPSDicKey("DLE", PSCategory.NonPrintable), "10"},
          {GetPSDicKey("DC1", PSCategory.NonPrintable), "11"},
          {GetPSDicKey("DC2", PSCategory.NonPrintable), "12"},
          {GetPSDicKey("DC3", PSCategory.NonPrintable), "13"},
          {GetPSDicKey("DC4", PSCategory.NonPrintable), "14"},
          {GetPSDicKey("NAK", PSCategory.NonPrintable), "15"},
          {GetPSDicKey("SYN", PSCategory.NonPrintable), "16"},
          {GetPSDicKey("ETB", PSCategory.NonPrintable), "17"},
          {GetPSDicKey("CAN", PSCategory.NonPrintable), "18"},
          {GetPSDicKey("EM", PSCategory.NonPrintable), "19"},
          {GetPSDicKey("SUB", PSCategory.NonPrintable), "1A"},
          {GetPSDicKey("ESC", PSCategory.NonPrintable), "1B"},
          {GetPSDicKey("FS", PSCategory.NonPrintable), "1C"},
          {GetPSDicKey("GS", PSCategory.NonPrintable), "1D"},
          {GetPSDicKey("RS", PSCategory.NonPrintable), "1E"},
          {GetPSDicKey("US", PSCategory.NonPrintable), "1F"},
          {GetPSDicKey("DEL", PSCategory.NonPrintable), "7F"},
          {GetPSDicKey("Space", PSCategory.Symbols), "20"},
          {GetPSDicKey("!", PSCategory.Symbols, false), "21"},
          {GetPSDicKey("\"", PSCategory.Symbols, false), "22"},
          {GetPSDicKey("#", PSCategory.Symbols, false), "23"},
          {GetPSDicKey("$", PSCategory.Symbols, false), "24"},
          {GetPSDicKey("%", PSCategory.Symbols, false), "25"},
          {GetPSDicKey("&", PSCategory.Symbols, false), "26"},
          {GetPSDicKey("'", PSCategory.Symbols, false), "27"},
          {GetPSDicKey("(", PSCategory.Symbols, false), "28"},
          {GetPSDicKey(")", PSCategory.Symbols, false), "29"},
          {GetPSDicKey("*", PSCategory.Symbols, false), "2A"},
          {GetPSDicKey("+", PSCategory.Symbols, false), "2B"},
          {GetPSDicKey(",", PSCategory.Symbols, false), "2C"},
          {GetPSDicKey("-", PSCategory.Symbols, false), "2D"},
          {GetPSDicKey(".", PSCategory.Symbols, false), "2E"},
          {GetPSDicKey("/", PSCategory.Symbols, false), "2F"},            
          {GetPSDicKey(":", PSCategory.Symbols, false), "3A"},
          {GetPSDicKey(";", PSCategory.Symbols, false), "3B"},
          {GetPSDicKey("<", PSCategory.Symbols, false), "3C"},
          {GetPSDicKey("=", PSCategory.Symbols, false), "3D"},
          {GetPSDicKey(">", PSCategory.Symbols, false), "3E"},
          {GetPSDicKey("?", PSCategory.Symbols, false), "3F"},
          {GetPSDicKey("@", PSCategory.Symbols, false), "40"},
          {GetPSDicKey("[", PSCategory.Symbols, false), "5B"},
          {GetPSDicKey("\\", PSCategory.Symbols, false), "5C"},
          {GetPSDicKey("]", PSCategory.Symbols, false), "5D"},
          {GetPSDicKey("^", PSCategory.Symbols, false), "5E"},
          {GetPSDicKey("_", PSCategory.Symbols, false), "5F"},
          {GetPSDicKey("`", PSCategory.Symbols, false), "60"},
          {GetPSDicKey("{", PSCategory.Symbols, false), "7B"},
          {GetPSDicKey("|", PSCategory.Symbols, false), "7C"},
          {GetPSDicKey("}", PSCategory.Symbols, false), "7D"},
          {GetPSDicKey("~", PSCategory.Symbols, false), "7E"},
          {GetPSDicKey("Up Arrow", PSCategory.KeyBoardChars, true, "Up Arrow-Keyboard"), "/u"},
          {GetPSDicKey("Left Arrow", PSCategory.KeyBoardChars, true, "Left Arrow-Keyboard"), "/l"},
          {GetPSDicKey("Right Arrow", PSCategory.KeyBoardChars, true, "Right Arrow-Keyboard"), "/r"},
          {GetPSDicKey("Down Arrow", PSCategory.KeyBoardChars, true, "Down Arrow-Keyboard"), "/d"},
          {GetPSDicKey("Tab", PSCategory.KeyBoardChars, true, "Tab-Keyboard"), "/t"},
          {GetPSDicKey("Delete", PSCategory.KeyBoardChars, true, "Delete-Keyboard"), "/z"},
          {GetPSDicKey("Esc", PSCategory.KeyBoardChars, true, "Esc-Keyboard"), "/e"},
          {GetPSDicKey("Enter", PSCategory.KeyBoardChars, true, "Enter-Keyboard"), "/n"},
          {GetPSDicKey("End", PSCategory.KeyBoardChars, true, "End-Keyboard"), "/v"},
          {GetPSDicKey("Backspace", PSCategory.KeyBoardChars, true, "Backspace-Keyboard"), "/b"},
          {GetPSDicKey("Insert", PSCategory.KeyBoardChars, true, "Insert-Keyboard"), "/i"},
          {GetPSDicKey("Page Up", PSCategory.KeyBoardChars, true, "Page Up-Keyboard"), "/p"},
          {GetPSDicKey("Page Down", PSCategory.KeyBoardChars, true, "Page Down-Keyboard"), "/x"},
          {GetPSDicKey("Home", PSCategory.KeyBoardChars, true, "Home-Keyboard"), "/h"},
          {GetPSDicKey("0", PSCategory.KeyBoardChars, false), "30"},
          {GetPSDicKey("1", PSCategory.KeyBoardChars, false), "31"},
          {GetPSDicKey("2", PSCategory.KeyBoardChars, false), "32"},
          {GetPSDicKey("3", PSCategory.KeyBoardChars, false), "33"},
          {GetPSDicKey("4", PSCategory.KeyBoardChars, false), "34"},
          {GetPSDicKey("5", PSCategory.KeyBoardChars, false), "35"},
          {GetPSDicKey("6", PSCategory.KeyBoardChars, false), "36"},
          {GetPSDicKey("7", PSCategory.KeyBoardChars, false), "37"},
          {GetPSDicKey("8", PSCategory.KeyBoardChars, false), "38"},
          {GetPSDicKey("9", PSCategory.KeyBoardChars, false), "39"},
          {GetPSDicKey("F1", PSCategory.KeyBoardChars, true, "F1-Keyboard"), "/f1"},
          {GetPSDicKey("F2", PSCategory.KeyBoardChars, true, "F2-Keyboard"), "/f2"},
          {GetPSDicKey("F3", PSCategory.KeyBoardChars, true, "F3-Keyboard"), "/f3"},
          {GetPSDicKey("F4", PSCategory.KeyBoardChars, true, "F4-Keyboard"), "/f4"},
          {GetPSDicKey("F5", PSCategory.KeyBoardChars, true, "F5-Keyboard"), "/f5"},
          {GetPSDicKey("F6", PSCategory.KeyBoardChars, true, "F6-Keyboard"), "/f6"},
          {GetPSDicKey("F7", PSCategory.KeyBoardChars, true, "F7-Keyboard"), "/f7"},
          {GetPSDicKey("F8", PSCategory.KeyBoardChars, true, "F8-Keyboard"), "/f8"},
          {GetPSDicKey("F9", PSCategory.KeyBoardChars, true, "F9-Keyboard"), "/f9"},
          {GetPSDicKey("F10", PSCategory.KeyBoardChars, true, "F10-Keyboard"), "/f10"},
          {GetPSDicKey("F11", PSCategory.KeyBoardChars, true, "F11-Keyboard"), "/f11"},
          {GetPSDicKey("F12", PSCategory.KeyBoardChars, true, "F12-Keyboard"), "/f12"},
          {GetPSDicKey("/u", PSCategory.BinaryKeyBoardChars),"2f75"},
          {GetPSDicKey("/l", PSCategory.BinaryKeyBoardChars),"2f6c"},
          {GetPSDicKey("/r", PSCategory.BinaryKeyBoardChars),"2f72"},
          {GetPSDicKey("/d", PSCategory.BinaryKeyBoardChars),"2f64"},
          {GetPSDicKey("/t", PSCategory.BinaryKeyBoardChars),"2f74"},
          {GetPSDicKey("/z", PSCategory.BinaryKeyBoardChars),"2f7a"}, 
          {GetPSDicKey("/e", PSCategory.BinaryKeyBoardChars),"2f65"},
          {GetPSDicKey("/n", PSCategory.BinaryKeyBoardChars),"2f6e"}, 
          {GetPSDicKey("/v", PSCategory.BinaryKeyBoardChars),"2f76"}, 
          {GetPSDicKey("/b", PSCategory.BinaryKeyBoardChars),"2f62"}, 
          {GetPSDicKey("/i", PSCategory.BinaryKeyBoardChars),"2f69"},
          {GetPSDicKey("/p", PSCategory.BinaryKeyBoardChars),"2f70"}, 
          {GetPSDicKey("/x", PSCategory.BinaryKeyBoardChars),"2f78"}, 
          {GetPSDicKey("/h", PSCategory.BinaryKeyBoardChars),"2f68"}, 
          {GetPSDicKey("30", PSCategory.BinaryKeyBoardChars),"3330"},
          {GetPSDicKey("31", PSCategory.BinaryKeyBoardChars),"3331"}, 
          {GetPSDicKey("32", PSCategory.BinaryKeyBoardChars),"3332"}, 
          {GetPSDicKey("33", PSCategory.BinaryKeyBoardChars),"3333"},
          {GetPSDicKey("34", PSCategory.BinaryKeyBoardChars),"3334"}, 
          {GetPSDicKey("35", PSCategory.BinaryKeyBoardChars),"3335"}, 
          {GetPSDicKey("36", PSCategory.BinaryKeyBoardChars),"3336"}, 
          {GetPSDicKey("37", PSCategory.BinaryKeyBoardChars),"3337"},
          {GetPSDicKey("38", PSCategory.BinaryKeyBoardChars),"3338"}, 
          {GetPSDicKey("39", PSCategory.BinaryKeyBoardChars),"3339"}, 
          {GetPSDicKey("/f1", PSCategory.BinaryKeyBoardChars),"2f6631"}, 
          {GetPSDicKey("/f2", PSCategory.BinaryKeyBoardChars),"2f6632"},
          {GetPSDicKey("/f3", PSCategory.BinaryKeyBoardChars),"2f6633"}, 
          {GetPSDicKey("/f4", PSCategory.BinaryKeyBoardChars),"2f6634"}, 
          {GetPSDicKey("/f5", PSCategory.BinaryKeyBoardChars),"2f6635"}, 
          {GetPSDicKey("/f6", PSCategory.BinaryKeyBoardChars),"2f6636"},
          {GetPSDicKey("/f7", PSCategory.BinaryKeyBoardChars),"2f6637"}, 
          {GetPSDicKey("/f8", PSCategory.BinaryKeyBoardChars),"2f6638"}, 
          {GetPSDicKey("/f9", PSCategory.BinaryKeyBoardChars),"2f6639"}, 
          {GetPSDicKey("/f10", PSCategory.BinaryKeyBoardChars),"2f663130"},
          {GetPSDicKey("/f11", PSCategory.BinaryKeyBoardChars),"2f663131"}, 
          {GetPSDicKey("/f12", PSCategory.BinaryKeyBoardChars),"2f663132"}          
        };

      return DicPrefixSuffixT;
    }
    /// <summary>
    /// DicKeyString is the display text in angle brackets unless defEncloseChar is false, and
    /// dicKeyString replaces the text inside the brackets when given: ("CR", NonPrintable) gives
    /// "&lt;CR&gt;", ("!", Symbols, false) gives "!", and ("Tab", KeyBoardChars, true,
    /// "Tab-Keyboard") gives "&lt;Tab-Keyboard&gt;", which keeps it apart from "&lt;TAB&gt;".
    /// </summary>
    private static PrefixSuffix GetPSDicKey(string PSDisplayString, PSCategory pSCategory, bool defEncloseChar = true, string dicKeyString = null)
    {
      return new PrefixSuffix() { DisplayString = PSDisplayString, PScategory = pSCategory, DicKeyString = (defEncloseChar ? ("<" + (string.IsNullOrEmpty(dicKeyString) ? PSDisplayString : dicKeyString)) + ">" : PSDisplayString) }; 
    }

    #endregion

    #region Command Event

    /// <summary>
    /// Compares the parameter with each localized resource string in turn and runs the first
    /// matching action; a parameter that matches none does nothing.
    /// </summary>
    private void OnConfigurationCommands(string modeParam)
    {
      if (modeParam == LocalResources.MainWindowRes.ConfigurationGetButton)
      {
        ConfigGetStngsFromReader();
      }
      else if (modeParam == LocalResources.MainWindowRes.ConfigurationResetBtn)
      {
        ConfigAddResetConfig();
      }
      else if (modeParam == LocalResources.MainWindowRes.clearOneButtonToolTip)
      {
        ClearConfigListItems(false);
      }
      else if (modeParam == LocalResources.MainWindowRes.clearAllButtonToolTip)
      {
        ClearConfigListItems();
      }
      else if (modeParam == LocalResources.MainWindowRes.moveDownButtonToolTip)
      {
        moveDownButton_Config_Click();
      }
      else if (modeParam == LocalResources.MainWindowRes.moveUpButtonToolTip)
      {
        moveUpButton_Config_Click();
      }
      else if (modeParam == LocalResources.MainWindowRes.ConfigDelPrefixBtn)
      {
        // Deleting a side clears its items and then adds one marker row with the delete text and
        // an empty code; ConfigCheckNRemoveDelResetItems drops that marker when a real item is
        // added to or moved into that side.
        ConfigClearPSListBoxItems(ConfigPSState.Prefix);
        ConfigAddDefPSBtnsToLstBox(true, LocalResources.MainWindowRes.ConfigDelPrefixLstStr, "");
      }
      else if (modeParam == LocalResources.MainWindowRes.ConfigDelSuffixBtn)
      {
        ConfigClearPSListBoxItems(ConfigPSState.Suffix);
        ConfigAddDefPSBtnsToLstBox(false, LocalResources.MainWindowRes.ConfigDelSuffixLstStr, "");
      }
      else if (modeParam == LocalResources.MainWindowRes.OpenToolbarTooltip)
      {
        LoadConfigurationFile();
      }
      else if (modeParam == LocalResources.MainWindowRes.SaveToolbarTooltip)
      {
        SaveConfigurationFile();
      }
      else if (modeParam == LocalResources.MainWindowRes.ConfigurationSetButton)
      {
        ConfigSendStngsToReader();
      }
      else if (modeParam == LocalResources.MainWindowRes.ConfigurationSetBarcodeButton)
      {
      }
      else if (modeParam == LocalResources.MainWindowRes.ConfigurationResetDefaults)
      {
        // Sends the reset-to-defaults command straight to the device; neither list changes.
        CurrentDevice.TerminalSendData("CFR");
      }
      else if (modeParam == LocalResources.MainWindowRes.freeTextBoxToolTip)
      {
        // Adds the typed text as one free-text element on the side chosen last, then empties the
        // text box.
        UpdateOutputFormatListBox(AddConfigFreeTexField(ConfigFreeTextField));
        ConfigFreeTextField = string.Empty;
      }
    }

    /// <summary>
    /// The parameter is a key from one of the bound category dictionaries, which AddConfigPSItem
    /// turns into a list item for the active side.
    /// </summary>
    private void OnConfigurationPSCommands(PrefixSuffix modeParam)
    {
      UpdateOutputFormatListBox(AddConfigPSItem(modeParam));
    }

    #endregion

    #region Configuration

    /// <summary>
    /// Works in two modes. With no radio buttons yet, it scans the assembly folder and all
    /// subfolders for *.xml files whose path contains "conf_cr" and creates one radio button per
    /// file. Once buttons exist, it checks the one that fits the reader: the exact model and
    /// version first, otherwise the newest version for the model. Errors are shown and not
    /// rethrown.
    /// </summary>
    private void LoadConfigurationTree(CodeDevice reader)
    {
      try
      {
        // load the tree from configuration XML file 
        if (ConfigXMLFileCtrls.Count > 0)
        {
          // select the radiobutton based on the reader connected 
          if (reader != null)
          {
            // Stays 0 when nothing matches, so the first file is then checked; -1 marks an exact
            // match that has already been checked.
            int mostRecentVerIndex = 0;
            // Compared with each button's ToolTip, which is built as reader name, underscore,
            // firmware version.
            string constructedModelVersion = reader.ModelName + "_" + reader.ApplicationFirmwareVersion;

            Version mostRecentAppFirmwareVersion = new Version();
            foreach (RadioButton rdbtn in ConfigXMLFileCtrls)
            {
              // match reader model and version
              if (rdbtn.ToolTip.Equals(constructedModelVersion))
              {
                // An exact match is checked at once, and its Checked handler records its index.
                rdbtn.IsChecked = true;
                mostRecentVerIndex = -1;
                break;
              }

              // For now make CR900FD matches with CR900
              else if (rdbtn.Content.Equals("CR900") && reader.ModelName.Equals("CR900FD"))
              {
                mostRecentVerIndex = ConfigXMLFileCtrls.IndexOf(rdbtn);
              }
              // match reader model and get most recently Configuration XML file available
              else if (rdbtn.Content.Equals(reader.ModelName))
              {
                // The version is the ToolTip text after the model name and underscore: for ToolTip
                // "CR900_1.2" and Content "CR900" the text from index 6 is "1.2", which
                // VersionExtensionMethod turns into a Version.
                Version ctrlVersion = (Version)new Version().VersionExtensionMethod(rdbtn.ToolTip.ToString().Substring(rdbtn.Content.ToString().Length + 1));
                // Keeps the highest version seen for the model; with equal versions the earlier
                // button wins.
                if (ctrlVersion > mostRecentAppFirmwareVersion)
                {
                  mostRecentAppFirmwareVersion = ctrlVersion;
                  mostRecentVerIndex = ConfigXMLFileCtrls.IndexOf(rdbtn);
                }
              }
            }

            if (mostRecentVerIndex != -1)
            {
              // Checking a button that is already checked changes nothing, so the differences list
              // is emptied here with its controls reset to their defaults.
              if (ConfigXMLFileCtrls[mostRecentVerIndex].IsChecked == true)
              {
                ConfigRemoveAllFromOutputTextTab(null, true);
              }

              ConfigXMLFileCtrls[mostRecentVerIndex].IsChecked = true;
              this._configXMLFileCtrlSelIndex = mostRecentVerIndex;
            }
          }
        }
        else
        {
          // The trailing backslash ends the folder path given to Directory.GetFiles.
          var configFilePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\";
          var xmlFiles = from file in Directory.GetFiles(configFilePath, "*.xml", System.IO.SearchOption.AllDirectories)
                        where file.Contains("conf_cr")
                         select new { File = (string)file };

          ConfigXMLFileCtrls.Clear();
          foreach (var f in xmlFiles)
          {
            XmlDocument doc = new XmlDocument();
            TreeView treeView = new System.Windows.Controls.TreeView();
            StackPanel spOptions = new StackPanel();
            Dictionary<TreeViewItem, string> configurationTreeControls = new Dictionary<TreeViewItem, string>();
            doc.Load(f.File);
            doc.PreserveWhitespace = false;

            XmlNodeList configNode = doc.SelectNodes("/configTab/config");

            // Reads the reader attribute of the first config element and the text of its fwVersion
            // child; a file without them throws, and the catch below ends the scan with the
            // buttons made so far.
            string configReaderName = doc.SelectSingleNode("/configTab/config").Attributes["reader"].Value;
            string configReaderVersion = doc.SelectSingleNode("/configTab/config/fwVersion/text()").Value;

            // DataContext holds the child nodes of the first config element;
            // ConfigReaderSelectionChanged later receives that list to build the tree, and the
            // shared GroupName makes the buttons exclusive.
            var configRdBtnCtrl = new RadioButton()
            {
              Content = configReaderName,
              MinWidth = 70,
              Margin = new System.Windows.Thickness(0, 0, 0, 5),
              ToolTip = configReaderName + "_" + configReaderVersion,
              DataContext = configNode[0].ChildNodes,
              GroupName = "ConfigXML"
            };
            configRdBtnCtrl.Checked += ConfigXMLCtrlRdBtnSettingChanged;

            ConfigXMLFileCtrls.Add(configRdBtnCtrl);
          }
        }
      }
      catch (Exception ex)
      {
        // dialogService exists only after AssignViewOwner; before that, errors go through
        // wpfDialogService as an error message box.
        if (dialogService != null)
        {
          dialogService.Show(ex.Message);
        }
        else
        {
          wpfDialogService.Show(ex.Message, Resources.WindowTitle, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
        }
      }
    }

    /// <summary>
    /// Records the index of whichever file button becomes checked; that index picks the DataContext
    /// used for the next tree rebuild.
    /// </summary>
    private void ConfigXMLCtrlRdBtnSettingChanged(object sender, RoutedEventArgs e)
    {
      try
      {
        RadioButton rdBtnCtrl = (RadioButton)sender;

        if (rdBtnCtrl.IsChecked == true)
        {
          _configXMLFileCtrlSelIndex = ConfigXMLFileCtrls.IndexOf(rdBtnCtrl);
        }
      }
      catch (Exception ex)
      {
        dialogService.Show(ex.Message + " ConfigXMLCtrlRdBtnSettingChanged");
      }
    }

    /// <summary>
    /// dataContext must be the XmlNodeList from a file button's DataContext; any other object makes
    /// the cast throw and the error is shown.
    /// </summary>
    internal void ConfigReaderSelectionChanged(object dataContext)
    {
      try
      {
        XmlNodeList configStngsNodes = (XmlNodeList)dataContext;

        // add the Tree nodes
        ConfigurationTreeForReaderSelectionChanged(dataContext);
      }
      catch (Exception ex)
      {
        dialogService.Show(ex.Message + " ConfigReaderSelectionChanged");
      }
    }

    /// <summary>
    /// Discards every generated control and cache, the difference rows and the prefix/suffix items
    /// (headers kept), then builds one tree node for each child element whose name contains
    /// "category", with a child node for each of its subcategory elements. Dependency rules are not
    /// cleared here.
    /// </summary>
    private void ConfigurationTreeForReaderSelectionChanged(object dataContext)
    {
      try
      {
        XmlNodeList configRdrStngsNodes = (XmlNodeList)dataContext;

        // clear the old settings and controls
        ConfigurationTree.Clear();
        _configurationTreeControls.Clear();

        ConfigurationOptions.Clear();

        _configGroupBoxControls.Clear();
        _configXMLDefaultControls.Clear();
        _configReaderCurrentControls.Clear();
        _configAllControls.Clear();

        _configSliderDecNMultiplier.Clear();

        // clear difference list box
        ConfigListItems.Clear();
        ConfigClearPSListBoxItems();
        _configReader8200Settings.Clear();

        // Create the config tree
        foreach (XmlNode configRdBtnStngchild in configRdrStngsNodes)
        {
          if (configRdBtnStngchild.Name.Contains("category"))
          {
            TreeViewItem configTreeItems = new TreeViewItem();
            configTreeItems.Header = GetConfigStringLocale(configRdBtnStngchild.Attributes["ID"].Value, ConfigSettingsLocale.Text, false);
            configTreeItems.ToolTip = configTreeItems.Header; // config elements name as tool tip
            // The handler is attached before the node is selected, so the IsSelected assignments
            // below run ConfigurationTreeNode_Selected and generate every node's controls up
            // front; that fills _configAllControls and the defaults for all categories, not only
            // the one shown.
            configTreeItems.Selected += new RoutedEventHandler(ConfigurationTreeNode_Selected);
            ConfigurationTree.Add(configTreeItems);
            _configurationTreeControls.Add(configTreeItems, configRdBtnStngchild.OuterXml);

            XmlNodeList categoryChildNodes = configRdBtnStngchild.SelectNodes("./subcategory");
            if (categoryChildNodes.Count > 0)
            {
              foreach (XmlNode subCategoryNode in categoryChildNodes)
              {
                TreeViewItem configCatItems = new TreeViewItem();
                configCatItems.Header = GetConfigStringLocale(subCategoryNode.Attributes["ID"].Value, ConfigSettingsLocale.Text, false);
                configCatItems.ToolTip = configCatItems.Header; // config elements name as tool tip
                configCatItems.Selected += new RoutedEventHandler(ConfigurationTreeNode_Selected);
                configTreeItems.Items.Add(configCatItems);
                _configurationTreeControls.Add(configCatItems, subCategoryNode.OuterXml);
                configCatItems.IsSelected = true;
              }
            }
            configTreeItems.IsSelected = true;
          }
        }

        // Deselecting first makes the final assignment a real change, so the first node's Selected
        // handler runs and its group boxes are the ones left in the panel.
        if (ConfigurationTree.Count > 0)
        {
          if (ConfigurationTree[0].IsSelected)
          {
            ConfigurationTree[0].IsSelected = false;
          }

          ConfigurationTree[0].IsSelected = true;
        }
      }
      catch (Exception ex)
      {
        dialogService.Show(ex.Message + " ConfigReaderSelectionChanged");
      }
    }

    /// <summary>
    /// Looks up a localized string by ID. The first call loads the language file: for UiCulture
    /// "en" it is conf_lang_en.xml beside the assembly, otherwise a subfolder named
    /// culture-culture, so "de" reads de-de\conf_lang_de.xml. Returns the trimmed first text node
    /// of the IDType element inside the element with that ID, wrapped as " (text)" when
    /// AppendDefChars is set, or null when nothing is found or loading fails.
    /// </summary>
    private string GetConfigStringLocale(string valID, ConfigSettingsLocale IDType, bool AppendDefChars)
    {
      try
      {
        if (null == docLocale.DocumentElement)
        {
          var configFilePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
          if (UiCulture == "en")
          {
            // Set the path and file name of the configuration file.
            docLocale.Load(configFilePath + "\\conf_lang_" + UiCulture + ".xml");
          }
          else
          {
            // Set the path and file name of the configuration file.
            docLocale.Load(configFilePath + "\\" + UiCulture + "-" + UiCulture + "\\conf_lang_" + UiCulture + ".xml");
          }

          docLocale.PreserveWhitespace = false;

          XmlNodeList docLocaleChildren = docLocale.SelectNodes("/ConfigTabLocalization");
        }

        string xPathText;
        switch (IDType)
        {
          case ConfigSettingsLocale.OutputText:
            xPathText = "//language[@culture='" + UiCulture + "']//*[@ID='" + valID + "']//outputText//text()";
            break;
          case ConfigSettingsLocale.OutputTextChecked:
            xPathText = "//language[@culture='" + UiCulture + "']//*[@ID='" + valID + "']//outputTextChecked//text()";
            break;
          case ConfigSettingsLocale.OutputTextUnchecked:
            xPathText = "//language[@culture='" + UiCulture + "']//*[@ID='" + valID + "']//outputTextUnchecked//text()";
            break;
          case ConfigSettingsLocale.DefaultText:
            xPathText = "//language[@culture='" + UiCulture + "']//*[@ID='" + valID + "']//defaultText//text()";
            break;
          case ConfigSettingsLocale.ToolTip:
            xPathText = "//language[@culture='" + UiCulture + "']//*[@ID='" + valID + "']//toolTip//text()";
            break;
          // Text is also used for any IDType not listed above.
          case ConfigSettingsLocale.Text:
          default:
            xPathText = "//language[@culture='" + UiCulture + "']//*[@ID='" + valID + "']//text//text()";
            break;
        }

        if (xPathText != null)
        {
          var configStng = docLocale.SelectSingleNode(xPathText);
          if (configStng != null)
          {
            return AppendDefChars ? " (" +configStng.Value.Trim() + ")" : configStng.Value.Trim();
          }
        }
      }
      catch (Exception ex)
      {
        dialogService.Show(ex.Message);
        return null;
      }

      return null;
    }

    /// <summary>
    /// Runs when a tree node is selected. The custom prefix-and-suffix node only switches to tab 1;
    /// any other node switches to tab 0, empties the options panel and adds a group box for each
    /// groupBox element of the node's stored XML, then checks the controls waiting in
    /// _initStartUpSelection.
    /// </summary>
    private void ConfigurationTreeNode_Selected(object sender, RoutedEventArgs e)
    {
      try
      {
        TreeViewItem selTreeItemHeader;
        string xmlFormats;
        selTreeItemHeader = (TreeViewItem)sender;

        if (selTreeItemHeader.Header.ToString().CompareTo(LocalResources.MainWindowRes.ConfigCustomPrefixNSuffix) == 0)
        {
          this.SelectedConfigTabIndex = 1;
          return;
        }
        else
        {
          this.SelectedConfigTabIndex = 0;
        }

        // Read before the IsSelected check, so a node without a stored entry throws here and the
        // error is shown.
        xmlFormats = _configurationTreeControls[selTreeItemHeader];

        // Selected is a bubbling routed event: selecting a subcategory also reaches the handler of
        // its parent category, which is not selected itself and stops here, leaving the
        // subcategory's controls in the panel.
        if (!selTreeItemHeader.IsSelected)
        {
          return;
        }

        ConfigurationOptions.Clear();

        if (xmlFormats.Length > 0)
        {
          XmlDocument catNode = new XmlDocument();
          catNode.Load(new StringReader(xmlFormats));
          foreach (XmlNode node in catNode.SelectNodes("/" + catNode.DocumentElement.Name + "/groupBox"))
          {
            AddSubConfigNodes(node);
          }
        }

        // initial selection. need to do radio buttons or check boxes.
        foreach (Control control in _initStartUpSelection)
        {
          // Checking these raises the controls' change handlers, which store their settings and
          // evaluate dependencies; the list is still filled at that moment, so
          // ConfigUpdateDifferencesFromDefault adds no rows for them.
          if (control is CheckBox)
          {
            ((CheckBox)control).IsChecked = true;
          }
          else if (control is RadioButton)
          {
            ((RadioButton)control).IsChecked = true;
          }
        }

        // Emptied only after the checks, so later user changes to the same controls are recorded.
        _initStartUpSelection.Clear();
      }
      catch (Exception ex)
      {
        dialogService.Show(ex.Message);
      }
    }

    /// <summary>
    /// Reuses the cached group box for the ID when one exists; otherwise builds it with a localized
    /// header and tooltip, fills it and caches it.
    /// </summary>
    private void AddSubConfigNodes(XmlNode node)
    {
      try
      {
        // dictionary the parameter node because when
        // the radio buttons or combobox changes
        // this needs to be updated for new build string.
        if (_configGroupBoxControls.ContainsKey(node.Attributes["ID"].Value))
        {
          ConfigurationOptions.Add(_configGroupBoxControls[node.Attributes["ID"].Value]);
        }
        else
        {
          GroupBox groupOptions = new GroupBox();
          groupOptions.Name = node.Attributes["groupBoxName"].Value;
          groupOptions.Header = GetConfigStringLocale(node.Attributes["ID"].Value, ConfigSettingsLocale.Text, false);
          groupOptions.ToolTip = GetConfigStringLocale(node.Attributes["ID"].Value, ConfigSettingsLocale.ToolTip, false);
          groupOptions.Margin = new System.Windows.Thickness(0, 0, 0, 6);
          AddSubConfigGroupBoxNodes(node, groupOptions);
          ConfigurationOptions.Add(groupOptions);
          _configGroupBoxControls.Add(node.Attributes["ID"].Value, groupOptions);
        }
      }
      catch (Exception ex)
      {
        dialogService.Show(ex.Message);
      }
    }

    /// <summary>
    /// Builds the controls of one group box. For every option and each element under its control
    /// child it parses the selection settings and creates combo box, radio button, check box or
    /// track bar controls whose DataContext is the item's List&lt;Setting&gt;. An item counts as
    /// the XML default when its register settings all appear among the option's selection settings;
    /// such items get localized default text and are recorded in _configXMLDefaultControls and
    /// _configCurrDisplaySettings.
    /// </summary>
    private void AddSubConfigGroupBoxNodes(XmlNode node, GroupBox groupOptions)
    {
      try
      {
        StackPanel spOptions = new StackPanel();
        groupOptions.Content = spOptions;
        foreach (XmlNode child in node.SelectNodes("option"))
        {
          List<string> configOptionsList = new List<string>();
          List<SettingValue> additionalSettings = new List<SettingValue>();
          foreach (XmlNode control in child.SelectNodes("control/*"))
          {
            List<Setting> configSelRegSettings = GetConfigItemSelectionReg(control, child.Attributes["ID"].Value);
            // Keyed by option ID with Add, so a second control element in the same option throws;
            // the catch then shows the error and the rest of the group box is not built.
            _configReader8200Settings.Add(child.Attributes["ID"].Value, configSelRegSettings);

            if (control.Name.CompareTo("comboBox") == 0)
            {
              XmlNodeList configComboBox = control.SelectNodes("comboBoxItem");
              List<Control> configAllComboBoxItems = new List<Control>();
              ComboBox configComboBoxItem = new ComboBox();
              configComboBoxItem.Name = control.Attributes["comboBoxName"].Value;
              configComboBoxItem.Margin = new System.Windows.Thickness(12, 3, 0, 3);
              configComboBoxItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

              foreach (XmlNode comboBoxItems in configComboBox)
              {
                ComboBoxItem comboBoxItem = new ComboBoxItem();
                comboBoxItem.Content = GetConfigStringLocale(comboBoxItems.Attributes["ID"].Value, ConfigSettingsLocale.Text, false);
                comboBoxItem.ToolTip = GetConfigStringLocale(comboBoxItems.Attributes["ID"].Value, ConfigSettingsLocale.ToolTip, false);
                comboBoxItem.DataContext = GetConfigItemSettings(child.Attributes["ID"].Value, comboBoxItems.Attributes["ID"].Value, comboBoxItems);

                // Except with SettingComparer leaves nothing when each of the item's settings
                // equals one of the selection settings, which makes this item the one the XML
                // selects by default.
                if (!((List<Setting>)comboBoxItem.DataContext).Except(configSelRegSettings, new SettingComparer()).Any())
                {
                  // Cloned entries, so the stored current setting does not share value lists with
                  // the item's DataContext.
                  var addrNValues = ((List<Setting>)comboBoxItem.DataContext)[0].AddrNValues.Select(x => x.Clone() as SettingAddrNValues).ToList(); 
                  if (!_configCurrDisplaySettings.ContainsKey(child.Attributes["ID"].Value))
                  {
                    _configCurrDisplaySettings.Add(child.Attributes["ID"].Value, new CurrentControlSetting(comboBoxItems.Attributes["ID"].Value, addrNValues));
                  }
                  else
                  {
                    _configCurrDisplaySettings[child.Attributes["ID"].Value] = new CurrentControlSetting(comboBoxItems.Attributes["ID"].Value, addrNValues);
                  }

                  // Selected before SelectionChanged is attached below, so this adds no difference
                  // row.
                  comboBoxItem.IsSelected = true;
                  if (!_configXMLDefaultControls.ContainsKey(child.Attributes["ID"].Value))
                  {
                    // 0 is the value ConfigUIUpdateOnOutputListChange tests to reselect this item
                    // on a reset.
                    _configXMLDefaultControls.Add(child.Attributes["ID"].Value, new DefaultControls(comboBoxItem, 0));
                  }
                  else
                  {
                    _configXMLDefaultControls[child.Attributes["ID"].Value] = new DefaultControls(comboBoxItem, 0);
                  }

                  comboBoxItem.Content += GetConfigStringLocale("uiDefault", ConfigSettingsLocale.Text, true);
                }

                configComboBoxItem.Items.Add(comboBoxItem);
                configAllComboBoxItems.Add(comboBoxItem);
              }
              configComboBoxItem.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(ConfigComboBoxSettingChanged);

              // Dependency rules of a combo box option apply to the whole ComboBox, not to single
              // items.
              ParseConfigDependency(child, configComboBoxItem, groupOptions);

              spOptions.Children.Add(configComboBoxItem);

              if (!_configAllControls.ContainsKey(child.Attributes["ID"].Value))
              {
                _configAllControls.Add(child.Attributes["ID"].Value, configAllComboBoxItems);
              }
            }

            if (control.Name.CompareTo("radioButton") == 0)
            {
              XmlNodeList rdButtonsNodes = control.SelectNodes("radioButtonItem");
              List<Control> configAllRdButtonItems = new List<Control>();

              foreach (XmlNode rdbtn in rdButtonsNodes)
              {
                RadioButton radioButton = new RadioButton();
                radioButton.Name = rdbtn.Attributes["radioButtonName"].Value;
                radioButton.Content = GetConfigStringLocale(rdbtn.Attributes["ID"].Value, ConfigSettingsLocale.Text, false);
                radioButton.ToolTip = GetConfigStringLocale(rdbtn.Attributes["ID"].Value, ConfigSettingsLocale.ToolTip, false);
                radioButton.DataContext = GetConfigItemSettings(child.Attributes["ID"].Value, rdbtn.Attributes["ID"].Value, rdbtn);
                radioButton.Checked += new RoutedEventHandler(ConfigRadioButtonSettingChanged);
                radioButton.Unchecked += new RoutedEventHandler(ConfigRadioButtonSettingChanged);
                radioButton.Margin = new System.Windows.Thickness(12, 3, 0, 3);

                ParseConfigDependency(child, radioButton, groupOptions);

                if (!((List<Setting>)radioButton.DataContext).Except(configSelRegSettings, new SettingComparer()).Any())
                {
                  // The communication mode option never gets a default or an initial selection;
                  // the "No Change" button stands in for it.
                  if (child.Attributes["ID"].Value != ConfigExcepModes[0])
                  {
                    if (!_configCurrDisplaySettings.ContainsKey(child.Attributes["ID"].Value))
                    {
                      _configCurrDisplaySettings.Add(child.Attributes["ID"].Value, new CurrentControlSetting(rdbtn.Attributes["ID"].Value, ((List<Setting>)radioButton.DataContext)[0].AddrNValues));

                    }
                    else
                    {
                      _configCurrDisplaySettings[child.Attributes["ID"].Value] = new CurrentControlSetting(rdbtn.Attributes["ID"].Value, ((List<Setting>)radioButton.DataContext)[0].AddrNValues);
                    }
                    // Checked later by ConfigurationTreeNode_Selected, not here, so the Checked
                    // handler stores its setting at that time.
                    _initStartUpSelection.Add(radioButton);
                    _configXMLDefaultControls.Add(child.Attributes["ID"].Value, new DefaultControls(radioButton, 1));
                    radioButton.Content += GetConfigStringLocale("uiDefault", ConfigSettingsLocale.Text, true);
                  }
                }


                configAllRdButtonItems.Add(radioButton);

                // add a "No Change" option ahead of the communication mode options
                if ((spOptions.Children.Count == 0) && (child.Attributes["ID"].Value == ConfigExcepModes[0]))
                {
                  RadioButton firstNCDefaultRB = new RadioButton();
                  firstNCDefaultRB.Content = LocalResources.MainWindowRes.ConfigNoChangeRdBtnContent;
                  firstNCDefaultRB.Margin = new System.Windows.Thickness(12, 3, 0, 3);
                  firstNCDefaultRB.IsChecked = true;
                  spOptions.Children.Add(firstNCDefaultRB);
                  List<Control> firstDefaultRB = new List<Control>();
                  firstDefaultRB.Add(firstNCDefaultRB);
                  _configAllControls.Add("CommNoChange", firstDefaultRB);
                }

                spOptions.Children.Add(radioButton);
              }

              if (!_configAllControls.ContainsKey(child.Attributes["ID"].Value))
              {
                _configAllControls.Add(child.Attributes["ID"].Value, configAllRdButtonItems);
              }
            }

            if (control.Name.CompareTo("checkBox") == 0)
            {
              CheckBox checkBoxButton = new CheckBox();
              checkBoxButton.Name = control.Attributes["checkBoxName"].Value;
              checkBoxButton.Content = GetConfigStringLocale(control.Attributes["ID"].Value, ConfigSettingsLocale.Text, false);
              checkBoxButton.ToolTip = GetConfigStringLocale(control.Attributes["ID"].Value, ConfigSettingsLocale.ToolTip, false);
              checkBoxButton.DataContext = GetConfigItemSettings(child.Attributes["ID"].Value, control.Attributes["ID"].Value, control);
              checkBoxButton.Checked += new RoutedEventHandler(ConfigCheckButtonSettingChanged);
              checkBoxButton.Unchecked += new RoutedEventHandler(ConfigCheckButtonSettingChanged);

              ParseConfigDependency(child, checkBoxButton, groupOptions);

              // Evaluated against the current values (defaults false), which also stores the check
              // box's setting in _configCurrDisplaySettings; each check box is recorded as
              // tracked, with 1 when it starts checked and 0 otherwise.
              if (IsConfigCheckBoxChecked(checkBoxButton.DataContext, false, true))
              {
                _initStartUpSelection.Add(checkBoxButton);
                _configXMLDefaultControls.Add(child.Attributes["ID"].Value, new DefaultControls(checkBoxButton, 1));
                checkBoxButton.Content += GetConfigStringLocale("uiDefaultChecked", ConfigSettingsLocale.Text, true);
              }
              else
              {
                _configXMLDefaultControls.Add(child.Attributes["ID"].Value, new DefaultControls(checkBoxButton, 0));
                checkBoxButton.Content += GetConfigStringLocale("uiDefaultUnchecked", ConfigSettingsLocale.Text, true);
              }

              checkBoxButton.Margin = new System.Windows.Thickness(12, 3, 0, 3);
              spOptions.Children.Add(checkBoxButton);

              // enable and disable dependencies
              EnableDisableDependencyItems();

              if (!_configAllControls.ContainsKey(child.Attributes["ID"].Value))
              {
                _configAllControls.Add(child.Attributes["ID"].Value, new List<Control>() { checkBoxButton });
              }
            }

            if (control.Name.CompareTo("trackBar") == 0)
            {
              Slider slider = new Slider();
              slider.Name = control.Attributes["trackBarName"].Value;
              slider.Margin = new System.Windows.Thickness(6, 3, 0, 3);
              slider.TickPlacement = System.Windows.Controls.Primitives.TickPlacement.BottomRight;
              slider.IsSnapToTickEnabled = true;
              slider.ToolTip = GetConfigStringLocale(control.SelectSingleNode("units").Attributes["ID"].Value, ConfigSettingsLocale.ToolTip, false); // config elements name as tool tip

              Label trackBarLabel = new Label();
              trackBarLabel.Margin = new System.Windows.Thickness(6, 3, 0, 3);
              XmlNode trackBarNode = control.SelectSingleNode("trackBarLabel");
              trackBarLabel.Content = GetConfigStringLocale(trackBarNode.Attributes["ID"].Value, ConfigSettingsLocale.Text, false);

              int parseValue;
              // TryParse sets parseValue to 0 when the text does not parse, so a bad minimum,
              // maximum or step becomes 0.
              int.TryParse(control.SelectSingleNode("minimum/text()").Value.Trim(), out parseValue);
              slider.Minimum = parseValue;
              int.TryParse(control.SelectSingleNode("maximum/text()").Value.Trim(), out parseValue);
              slider.Maximum = parseValue;
              int.TryParse(control.SelectSingleNode("smallChange/text()").Value.Trim(), out parseValue);
              slider.SmallChange = parseValue;
              slider.DataContext = GetConfigItemSettings(child.Attributes["ID"].Value, trackBarNode.Attributes["ID"].Value, control);

              // Make track bar to accept hex values also
              bool decimalValue = control.SelectSingleNode("decimalValue/text()").Value == "true" ? true : false;
              // valueMultiplier must parse as an int; otherwise the exception stops this group box
              // here.
              int configValueMultiplier = int.Parse(control.SelectSingleNode("valueMultiplier/text()").Value);
              _configSliderDecNMultiplier.Add(child.Attributes["ID"].Value, new SliderControl(decimalValue, configValueMultiplier));
              // The starting position is the XML default, read as hex when decimalValue is "true";
              // it is set before ValueChanged is attached, so no difference row results.
              slider.Value = GetConfigItemTrackValue(slider.DataContext, true, decimalValue);

              slider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(ConfigTrackValueChanged);

              TextBlock sliderValue = new System.Windows.Controls.TextBlock();
              sliderValue.Margin = new System.Windows.Thickness(6, 3, 0, 3);
              // The text beside the slider shows its live value through this binding.
              Binding sliderBinding = new Binding("Value");
              sliderBinding.Source = slider;
              sliderValue.SetBinding(TextBlock.TextProperty, sliderBinding);
              DockPanel.SetDock(sliderValue, Dock.Right);

              Label sliderDef = new System.Windows.Controls.Label();
              sliderDef.Margin = new System.Windows.Thickness(0, -2, 0, 0);
              // Fixed label with the start value, for example "(<text>:5)" where the text is the
              // localized uiDefault string and 5 the default.
              sliderDef.Content = string.Format("(" + GetConfigStringLocale("uiDefault", ConfigSettingsLocale.Text, false) + ":{0})", slider.Value);
              DockPanel.SetDock(sliderDef, Dock.Right);

              ParseConfigDependency(child, slider, groupOptions);
              // evironmental settings
              _configXMLDefaultControls.Add(child.Attributes["ID"].Value, new DefaultControls(slider, (int)slider.Value));
              if (!_configCurrDisplaySettings.ContainsKey(child.Attributes["ID"].Value))
              {
                _configCurrDisplaySettings.Add(child.Attributes["ID"].Value, new CurrentControlSetting(child.Attributes["ID"].Value, ((List<Setting>)slider.DataContext)[0].AddrNValues));
              }
              else
              {
                _configCurrDisplaySettings[child.Attributes["ID"].Value] = new CurrentControlSetting(child.Attributes["ID"].Value, ((List<Setting>)slider.DataContext)[0].AddrNValues);
              }

              // enable and disable dependencies
              EnableDisableDependencyItems();

              // LastChildFill makes the slider, added last, take the width left after the docked
              // labels.
              DockPanel spTrackBar = new DockPanel();
              spTrackBar.LastChildFill = true;
              spTrackBar.Children.Add(trackBarLabel);
              spTrackBar.Children.Add(sliderDef);
              spTrackBar.Children.Add(sliderValue);
              spTrackBar.Children.Add(slider);
              spOptions.Children.Add(spTrackBar);
              if (!_configAllControls.ContainsKey(child.Attributes["ID"].Value))
              {
                _configAllControls.Add(child.Attributes["ID"].Value, new List<Control>() { slider });
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        dialogService.Show(ex.Message);
      }
    }

    /// <summary>
    /// Parses one item's register or command elements into a single Setting. Each element gives an
    /// address (address text, else mnemonic text, else null) and values from the attributes of its
    /// other children, and its value type is the name of the first such child. Attribute values
    /// starting with # are decimal numbers turned into hex text, so "#12" becomes "C". Language
    /// names from keyboardProfile elements go into AdditionalValues. On error the message is shown
    /// and an empty list returned.
    /// </summary>
    private List<Setting> GetConfigItemSettings(string optionID, string ID, XmlNode node)
    {

      List<Setting> value = new List<Setting>();
      List<SettingAddrNValues> configAddrNVal = new List<SettingAddrNValues>();

      try
      {
        XmlNodeList childNode = node.SelectNodes("register");
        // command elements are used only when the node has no register elements.
        if (childNode.Count == 0)
        {
          childNode = node.SelectNodes("command");
        }

        foreach (XmlNode regNode in childNode)
        {
          string formatValue = string.Empty;
          string configAddress = null;

          XmlNode configAddrNode = regNode.SelectSingleNode("address/text()");

          if (configAddrNode == null)
          {
            configAddrNode = regNode.SelectSingleNode("mnemonic/text()");
          }

          if (configAddrNode != null)
          {
            configAddress = configAddrNode.Value;
          }

          var nonAddrChildNodes = regNode.SelectNodes("*[not(self::address)]");

          if (nonAddrChildNodes.Count == 0)
          {
            nonAddrChildNodes = regNode.SelectNodes("*[not(self::mnemonic)]");
          }

          List<SettingValue> SettingsValues = new List<SettingValue>();

          foreach (XmlNode childRegForRegNode in nonAddrChildNodes)
          {
            foreach (XmlAttribute attrChildForRegNode in childRegForRegNode.Attributes)
            {
              // The converted text is written back into the XML attribute, so the document holds
              // the hex form from then on.
              if (attrChildForRegNode.Value.Contains("#"))
              {
                attrChildForRegNode.Value = int.Parse(attrChildForRegNode.Value.Substring(1)).ToString("X");
              }

              // bitRangeValue attributes are stored under the name bitValue, attributes of a
              // matchValue child under the name matchValue, which AddressValueComparer looks for,
              // and all others keep their attribute name.
              if (attrChildForRegNode.Name.CompareTo(ConfigSettingsValueType.bitRangeValue.ToString()) == 0)
              {
                SettingsValues.Add(new SettingValue(ConfigSettingsValueType.bitValue.ToString(), attrChildForRegNode.Value));
              }
              else if (childRegForRegNode.Name == "matchValue")
              {
                SettingsValues.Add(new SettingValue(childRegForRegNode.Name, attrChildForRegNode.Value));
              }
              else
              {
                SettingsValues.Add(new SettingValue(attrChildForRegNode.Name, attrChildForRegNode.Value));
              }
            }
          }
          // nonAddrChildNodes[0] throws when the element has no other child, and the catch then
          // returns an empty list.
          configAddrNVal.Add(new SettingAddrNValues(configAddress, nonAddrChildNodes[0].Name, SettingsValues));
        }

        XmlNodeList keyboardNode = node.SelectNodes("keyboardProfile");
        List<SettingValue> settingsValue = new List<SettingValue>();
        foreach (XmlNode langNode in keyboardNode)
        {
          string langName = string.Empty;
          XmlNode configLanguageNode = langNode.SelectSingleNode("languageName/text()");
          if (configLanguageNode != null)
          {
            langName = configLanguageNode.Value;
          }
          settingsValue.Add(new SettingValue(configLanguageNode.ParentNode.Name, langName));
        }

        value.Add(new Setting(optionID, ID, configAddrNVal, settingsValue));
      }
      catch (Exception ex)
      {
        dialogService.Show(ex.Message);
      }

      return value;
    }

    /// <summary>
    /// Same parsing as GetConfigItemSettings, but for an option's selectionRegister or
    /// selectionCommand elements, which describe what the XML selects by default. A defaultValue
    /// attribute is stored under the name value, and only defaultValue children (value type
    /// "value") and defaultBitValue children (value type bitCommand) produce entries. The returned
    /// Setting has no option or item ID, and its AdditionalValues come from selectionFile elements.
    /// </summary>
    private List<Setting> GetConfigItemSelectionReg(XmlNode node, string optionID)
    {

      List<Setting> value = new List<Setting>();
      List<SettingAddrNValues> configAddrNVal = new List<SettingAddrNValues>();

      try
      {
        XmlNodeList childNode = node.SelectNodes("selectionRegister");
        if (childNode.Count == 0)
        {
          childNode = node.SelectNodes("selectionCommand");
        }

        foreach (XmlNode regNode in childNode)
        {
          string formatValue = string.Empty;
          string configAddress = null;

          XmlNode configAddrNode = regNode.SelectSingleNode("address/text()");

          if (configAddrNode == null)
          {
            configAddrNode = regNode.SelectSingleNode("mnemonic/text()");
          }

          if (configAddrNode != null)
          {
            configAddress = configAddrNode.Value;
          }

          var nonAddrChildNodes = regNode.SelectNodes("*[not(self::address)]");

          if (nonAddrChildNodes.Count == 0)
          {
            nonAddrChildNodes = regNode.SelectNodes("*[not(self::mnemonic)]");
          }

          // Each child gets its own value list and, depending on its name, its own address entry;
          // children with other names are read and dropped.
          foreach (XmlNode childRegForRegNode in nonAddrChildNodes)
          {
            List<SettingValue> SettingsValues = new List<SettingValue>();
            foreach (XmlAttribute attrChildForRegNode in childRegForRegNode.Attributes)
            {
              if (attrChildForRegNode.Value.Contains("#"))
              {
                attrChildForRegNode.Value = int.Parse(attrChildForRegNode.Value.Substring(1)).ToString("X");
              }

              if (attrChildForRegNode.Name.CompareTo(ConfigSettingsValueType.defaultValue.ToString()) == 0)
              {
                SettingsValues.Add(new SettingValue(ConfigSettingsValueType.value.ToString(), attrChildForRegNode.Value));
              }
              else
              {
                SettingsValues.Add(new SettingValue(attrChildForRegNode.Name, attrChildForRegNode.Value));
              }
            }

            switch (childRegForRegNode.Name)
            {
              case "defaultValue":
                configAddrNVal.Add(new SettingAddrNValues(configAddress, ConfigSettingsValueType.value.ToString(), SettingsValues));
                break;
              case "defaultBitValue":
                configAddrNVal.Add(new SettingAddrNValues(configAddress, ConfigSettingsValueType.bitCommand.ToString(), SettingsValues));
                break;
            }
          }
        }

        XmlNodeList keyboardNode = node.SelectNodes("selectionFile");
        List<SettingValue> settingsValue = new List<SettingValue>();
        foreach (XmlNode langNode in keyboardNode)
        {
          string langName = string.Empty;
          XmlNode configLanguageNode = langNode.SelectSingleNode("languageName/text()");
          if (configLanguageNode != null)
          {
            langName = configLanguageNode.Value;
          }
          settingsValue.Add(new SettingValue(configLanguageNode.ParentNode.Name, langName));
        }

        value.Add(new Setting(null, null, configAddrNVal, settingsValue));
      }
      catch (Exception ex)
      {
        dialogService.Show(ex.Message);
      }

      return value;
    }

    /// <summary>
    /// Reads the option's optionIDREFDependency elements, each becoming a DependencyItems entry for
    /// the control. The rule type is Root when IDREFDependency children exist, else OR for
    /// IDREF_OR_Dependency, else AND for IDREF_AND_Dependency. Each dependency child maps its
    /// dependencyName to the address and attribute values of its dependencyRegister elements.
    /// Returns the type of the last rule, or None when there is none.
    /// </summary>
    private ConfigDependencyType ParseConfigDependency(XmlNode option, object control, Control groupBox)
    {
      ConfigDependencyType type = ConfigDependencyType.None;
      bool hidden = false;
      try
      {
        XmlNodeList optionDependency = option.SelectNodes("optionIDREFDependency");

        if (optionDependency.Count == 0)
        {
          return type;
        }

        List<DependencySubSetting> dependSubSettings;

        foreach (XmlNode child in optionDependency)
        {
          type = ConfigDependencyType.Root;

          // hidden="true" collapses the control and its group box when the rule fails, instead of
          // only disabling the control.
          hidden = child.Attributes["hidden"].Value == "true" ? true : false;

          XmlNodeList nameDependencyNodes = child.SelectNodes("IDREFDependency");

          if (nameDependencyNodes.Count == 0)
          {
            nameDependencyNodes = child.SelectNodes("IDREF_OR_Dependency");
            // A rule with no IDREFDependency, OR or AND children ends as an AND rule with no
            // names, which ConfigSettingsValueCompare evaluates as false.
            type = ConfigDependencyType.OR;
          }

          if (nameDependencyNodes.Count == 0)
          {
            nameDependencyNodes = child.SelectNodes("IDREF_AND_Dependency");
            type = ConfigDependencyType.AND;
          }

          Dictionary<string, List<DependencySubSetting>> nameAndDependencyNodes = new Dictionary<string, List<DependencySubSetting>>();

          foreach (XmlNode nameAndDependencyNode in nameDependencyNodes)
          {
            dependSubSettings = new List<DependencySubSetting>();
            foreach (XmlNode dependRegNode in nameAndDependencyNode.SelectNodes("dependencyRegister"))
            {
              string configAddress = dependRegNode.SelectSingleNode("address/text()").Value;

              XmlNodeList childNodes = dependRegNode.SelectNodes("*[not(self::address)]");

              List<SettingValue> settingValue = new List<SettingValue>();

              foreach (var childNode in childNodes)
              {
                foreach (XmlAttribute attr in ((XmlNode)childNode).Attributes)
                {
                  if (attr.Name.CompareTo(ConfigSettingsValueType.value.ToString()) == 0)
                  {
                    settingValue.Add(new SettingValue(ConfigSettingsValueType.value.ToString(), attr.Value));
                  }
                  else
                  {
                    settingValue.Add(new SettingValue(attr.Name, attr.Value));
                  }
                }
              }

              dependSubSettings.Add(new DependencySubSetting(configAddress, settingValue));
            }

            // Add throws when a dependencyName repeats within one rule, and the catch shows the
            // error.
            nameAndDependencyNodes.Add(nameAndDependencyNode.Attributes["dependencyName"].Value, dependSubSettings);
          }

          _configDependencyItems.Add(new DependencyItems(control, nameAndDependencyNodes, type, hidden, groupBox));
        }
      }
      catch (Exception ex)
      {
        dialogService.Show(ex.Message);
      }

      return type;
    }

    /// <summary>
    /// Decides whether a check box is checked and stores its setting. Each address entry starts
    /// from its defaultValue entry; for value type "value" that is replaced by the file default
    /// (defaults true) or the current value, for mnemonic by the reader reply or the loaded file,
    /// when those give a value. The box is checked when the value equals checkedValue, and the
    /// stored value is that value or uncheckedValue. Example: checkedValue "1", uncheckedValue "0",
    /// reader gives "1": returns true and stores "1".
    /// </summary>
    private bool IsConfigCheckBoxChecked(object dataContext, bool defaults, bool addBitValue)
    {
      List<Setting> config = (List<Setting>)dataContext;
      bool returnValueChecked = false;
      bool returnValue = false;
      try
      {
        foreach (Setting configValueTypeChild in config)
        {
          List<SettingAddrNValues> addrNValues = new List<SettingAddrNValues>();
          foreach (SettingAddrNValues configAddrNVal in configValueTypeChild.AddrNValues)
          {
            string returnSettingValue = null;
            string actualSettingValue;
            string returnDefaultSettingValue;
            List<SettingValue> settingsValue = new List<SettingValue>();
            List<SettingValue> configAddrNValChild = configAddrNVal.Values;
            actualSettingValue = configAddrNValChild.Find(x => x.Name == ConfigSettingsValueType.defaultValue.ToString()).Value;

            if (configAddrNVal.ValueType.CompareTo(ConfigSettingsValueType.value.ToString()) == 0)
            {
              returnDefaultSettingValue = (defaults) ? GetDefaultConfigAddrValue(configAddrNVal.Address) : GetCurrentConfigAddrValue(configAddrNVal.Address);
              if (!string.IsNullOrEmpty(returnDefaultSettingValue))
              {
                actualSettingValue = returnDefaultSettingValue;
              }

              returnValue = ((configAddrNValChild.Find(x => x.Name == "checkedValue").Value == actualSettingValue)) ? true : false;
              returnSettingValue = (returnValue) ? actualSettingValue : configAddrNValChild.Find(x => x.Name == "uncheckedValue").Value;
              settingsValue.Add(new SettingValue(ConfigSettingsValueType.value.ToString(), returnSettingValue));
            }
            else if (configAddrNVal.ValueType.CompareTo(ConfigSettingsValueType.mnemonic.ToString()) == 0)
            {
              if (!IsCurrConfigFileStngs)
              {
                returnDefaultSettingValue = CurrentDevice.RetrieveConfigStngs8200(CR82xxConfigCMDResponse, configAddrNVal.Address);
              }
              else
              {
                returnDefaultSettingValue = _fileSettings8200.ContainsKey(configAddrNVal.Address) ? _fileSettings8200[configAddrNVal.Address] : null;
              }

              if (!string.IsNullOrEmpty(returnDefaultSettingValue))
              {
                actualSettingValue = returnDefaultSettingValue;
              }

              returnValue = ((configAddrNValChild.Find(x => x.Name == "checkedValue").Value == actualSettingValue)) ? true : false;
              returnSettingValue = (returnValue) ? actualSettingValue : configAddrNValChild.Find(x => x.Name == "uncheckedValue").Value;
              settingsValue.Add(new SettingValue(ConfigSettingsValueType.value.ToString(), returnSettingValue));
            }

            addrNValues.Add(new SettingAddrNValues(configAddrNVal.Address, configAddrNVal.ValueType, settingsValue));
            // With more than one Setting, a true result is first moved into returnValueChecked and
            // returnValue cleared; returnValue stays true only when the next entry is true as
            // well.
            if (config.Count > 1)
            {
              if (!returnValueChecked || !returnValue)
              {
                returnValueChecked = returnValue;
                returnValue = false;
              }
            }
          }

          // Stored under the Setting's option ID together with its item ID, which
          // ConfigSettingsValueCompare matches against dependency names.
          if (!_configCurrDisplaySettings.ContainsKey(configValueTypeChild.OptionID))
          {
            _configCurrDisplaySettings.Add(configValueTypeChild.OptionID, new CurrentControlSetting(configValueTypeChild.ItemID, addrNValues));
          }
          else
          {
            _configCurrDisplaySettings[configValueTypeChild.OptionID] = new CurrentControlSetting(configValueTypeChild.ItemID, addrNValues);
          }
        }
      }
      catch (Exception ex)
      {
        dialogService.Show(ex.Message);
      }

      return returnValue;

    }

    /// <summary>
    /// Runs on a selection change. It stores a cloned copy of the newly selected item's settings as
    /// the option's current setting, updates the differences list for the item that lost the
    /// selection and then for the one that gained it, and reevaluates dependencies. e.AddedItems[0]
    /// throws when nothing was added, and the error is shown.
    /// </summary>
    private void ConfigComboBoxSettingChanged(object sender, SelectionChangedEventArgs e)
    {
      try
      {
        var ControlSelectedItem = ((Control)(e.AddedItems[0]));
        Setting controlItemSetting = ((List<Setting>)ControlSelectedItem.DataContext).FirstOrDefault();

        var addrNValues = controlItemSetting.AddrNValues.Select(x => x.Clone() as SettingAddrNValues).ToList(); 
        if (!_configCurrDisplaySettings.ContainsKey(controlItemSetting.OptionID))
        {
          _configCurrDisplaySettings.Add(controlItemSetting.OptionID, new CurrentControlSetting(controlItemSetting.ItemID, addrNValues));
        }
        else
        {
          _configCurrDisplaySettings[controlItemSetting.OptionID] = new CurrentControlSetting(controlItemSetting.ItemID, addrNValues);
        }

        // remove the readers old setting that is changed
        if (e.RemovedItems.Count > 0)
        {
          ConfigUpdateDifferencesFromDefault(e.RemovedItems[0], e);
        }

        ConfigUpdateDifferencesFromDefault(e.AddedItems[0], e);

        // enable and disable dependencies
        EnableDisableDependencyItems();
      }
      catch (Exception ex)
      {
        dialogService.Show(ex.Message);
      }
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
        var toggle = (System.Windows.Controls.Primitives.ToggleButton)sender;
        // A null IsChecked counts as unchecked.
        updateState(toggle.DataContext, toggle.IsChecked == true);
        ConfigUpdateDifferencesFromDefault(sender, e);
        EnableDisableDependencyItems();
      }
      catch (Exception ex)
      {
        dialogService.Show(ex.Message);
      }
    }

    /// <summary>
    /// Stores a slider position as the option's current setting: the position times the option's
    /// multiplier is written as decimal text into each address entry's value entry, which is added
    /// when absent. Example: position 3 with multiplier 10 stores "30". The value lists are changed
    /// in place, so the slider's DataContext holds the new value too. Returns 0.
    /// </summary>
    private int SetConfigItemTrackValue(object dataContext, double newValue)
    {
      int value = 0;
      try
      {
        foreach (Setting setting in (List<Setting>)dataContext)
        {
          if (_configSliderDecNMultiplier.ContainsKey(setting.OptionID))
          {
            newValue = newValue * _configSliderDecNMultiplier[setting.OptionID].ValueMultiplier;
          }

          string bitTrackVal = "";

          List<SettingAddrNValues> addrNValues = new List<SettingAddrNValues>();

          foreach (SettingAddrNValues settingAddrNVal in setting.AddrNValues)
          {
            List<SettingValue> sValue = settingAddrNVal.Values;
            SettingValue retSValue = sValue.Find(x => x.Name == "value");
            if (retSValue != null)
            {
              retSValue.Value = bitTrackVal + newValue.ToString();
            }
            else
            {
              sValue.Add(new SettingValue("value", bitTrackVal + newValue.ToString()));
            }

            addrNValues.Add(new SettingAddrNValues(settingAddrNVal.Address, settingAddrNVal.ValueType, sValue));
          }

          if (!_configCurrDisplaySettings.ContainsKey(setting.OptionID))
          {
            _configCurrDisplaySettings.Add(setting.OptionID, new CurrentControlSetting(setting.ItemID, addrNValues));
          }
          else
          {
            _configCurrDisplaySettings[setting.OptionID] = new CurrentControlSetting(setting.ItemID, addrNValues);
          }
        }
      }
      catch (Exception ex)
      {
        dialogService.Show(ex.Message);
      }

      return value;
    }

    /// <summary>
    /// Returns the first defaultValue entry (isDefault) or value entry found, parsed as decimal, or
    /// as hex when decimalDefault is true, so "1E" gives 30 in hex mode. Returns 0 when no entry
    /// exists or decimal parsing fails; bad hex text throws, the error is shown and 0 is returned.
    /// </summary>
    private int GetConfigItemTrackValue(object dataContext, bool isDefault, bool decimalDefault)
    {
      int value = 0;
      try
      {
        foreach (Setting setting in (List<Setting>)dataContext)
        {
          foreach (SettingAddrNValues settingAddrNVal in setting.AddrNValues)
          {
            List<SettingValue> sValue = settingAddrNVal.Values;
            SettingValue retSValue = (isDefault) ? (sValue.Find(x => x.Name == ConfigSettingsValueType.defaultValue.ToString())) : (sValue.Find(x => x.Name == ConfigSettingsValueType.value.ToString()));

            if (retSValue != null)
            {
              if (!decimalDefault)
              {
                int.TryParse(retSValue.Value, out value);
              }
              else
              {
                value = int.Parse(retSValue.Value, System.Globalization.NumberStyles.HexNumber);
              }

              return value;
            }
          }
        }
      }
      catch (Exception ex)
      {
        dialogService.Show(ex.Message);
      }

      return value;
    }

    private void ConfigTrackValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
      ConfigUpdateDifferencesFromDefault(sender, e);
    }

    /// <summary>
    /// Stores a radio button's setting as the option's current one, rebuilt per address: value and
    /// mnemonic types keep the value entry, bitCommand keeps commandChar and bitValue, bitRange
    /// keeps bitValue and value. It runs for both Checked and Unchecked; for every option except
    /// communication mode it stores the button's settings either way, while an Unchecked
    /// communication mode button stores an empty entry with no settings.
    /// </summary>
    private void ConfigUpdateRadioBtnState(object dataContext, bool isChecked)
    {
      try
      {
        foreach (Setting ss in (List<Setting>)dataContext)
        {
          List<SettingAddrNValues> addrNValues = new List<SettingAddrNValues>();

          foreach (SettingAddrNValues ssi in ss.AddrNValues)
          {
            string configValue = null;
            List<SettingValue> sValue = ssi.Values;
            List<SettingValue> configValue1 = new List<SettingValue>();

            if ((ssi.ValueType.CompareTo(ConfigSettingsValueType.value.ToString()) == 0) || (ssi.ValueType.CompareTo(ConfigSettingsValueType.mnemonic.ToString()) == 0))
            {
              configValue = sValue.Find(x => x.Name == ConfigSettingsValueType.value.ToString()).Value;
              configValue1.Add(new SettingValue(ConfigSettingsValueType.value.ToString(), configValue));
            }
            else if (ssi.ValueType.CompareTo(ConfigSettingsValueType.bitCommand.ToString()) == 0)
            {
              configValue1.Add(new SettingValue(ConfigSettingsValueType.commandChar.ToString(), sValue.Find(x => x.Name == ConfigSettingsValueType.commandChar.ToString()).Value));
              configValue1.Add(new SettingValue(ConfigSettingsValueType.bitValue.ToString(), sValue.Find(x => x.Name == ConfigSettingsValueType.bitValue.ToString()).Value));
            }
            else if (ssi.ValueType.CompareTo(ConfigSettingsValueType.bitRange.ToString()) == 0)
            {
              configValue1.Add(new SettingValue(ConfigSettingsValueType.bitValue.ToString(), sValue.Find(x => x.Name == ConfigSettingsValueType.bitValue.ToString()).Value));
              configValue1.Add(new SettingValue(ConfigSettingsValueType.value.ToString(), sValue.Find(x => x.Name == ConfigSettingsValueType.value.ToString()).Value));
            }

            addrNValues.Add(new SettingAddrNValues(ssi.Address, ssi.ValueType, configValue1));
          }

          // the communication mode option is cleared when it is unchecked
          if ((ss.OptionID == ConfigExcepModes[0]) && (!isChecked) && _configCurrDisplaySettings.ContainsKey(ss.OptionID))
          {
            _configCurrDisplaySettings[ss.OptionID] = new CurrentControlSetting("", null);
          }
          else if (!_configCurrDisplaySettings.ContainsKey(ss.OptionID))
          {
            _configCurrDisplaySettings.Add(ss.OptionID, new CurrentControlSetting(ss.ItemID, addrNValues));
          }
          else
          {
            _configCurrDisplaySettings[ss.OptionID] = new CurrentControlSetting(ss.ItemID, addrNValues);
          }
        }
      }
      catch (Exception ex)
      {
        dialogService.Show(ex.Message);
      }
    }

    /// <summary>
    /// For value and mnemonic types it stores checkedValue or uncheckedValue by the check state.
    /// For bitCommand it keeps bitValue and stores value "1" or "0": checked gives "1" when
    /// checkedCommandChar is "O", unchecked gives "0" when uncheckedCommandChar is "Q", and the
    /// other digit otherwise; GetModifiedMnemonicSettings turns "0" back into Q and any other digit
    /// into O. Other types are stored with no values.
    /// </summary>
    private void ConfigUpdateCheckBtnState(object dataContext, bool isChecked)
    {
      try
      {
        foreach (Setting ss in (List<Setting>)dataContext)
        {
          List<SettingAddrNValues> addrNValues = new List<SettingAddrNValues>();

          foreach (SettingAddrNValues ssi in ss.AddrNValues)
          {
            string configValue = null;
            List<SettingValue> sValue = ssi.Values;
            List<SettingValue> configValue1 = new List<SettingValue>();

            if ((ssi.ValueType.CompareTo(ConfigSettingsValueType.value.ToString()) == 0) || (ssi.ValueType.CompareTo(ConfigSettingsValueType.mnemonic.ToString()) == 0))
            {
              if (!isChecked)
              {
                configValue = sValue.Find(x => x.Name == "uncheckedValue").Value;
              }
              else
              {
                configValue = sValue.Find(x => x.Name == "checkedValue").Value;
              }

              configValue1.Add(new SettingValue(ConfigSettingsValueType.value.ToString(), configValue));
            }
            else if (ssi.ValueType.CompareTo(ConfigSettingsValueType.bitCommand.ToString()) == 0)
            {
              configValue1.Add(new SettingValue(ConfigSettingsValueType.bitValue.ToString(), sValue.Find(x => x.Name == ConfigSettingsValueType.bitValue.ToString()).Value));
              if (isChecked)
              {
                configValue = (sValue.Find(x => x.Name == "checkedCommandChar").Value.CompareTo("O") == 0) ? "1" : "0";
              }
              else
              {
                configValue = (sValue.Find(x => x.Name == "uncheckedCommandChar").Value.CompareTo("Q") == 0) ? "0" : "1";
              }

              configValue1.Add(new SettingValue(ConfigSettingsValueType.value.ToString(), configValue));
            }
            addrNValues.Add(new SettingAddrNValues(ssi.Address, ssi.ValueType, configValue1));
          }

          if (!_configCurrDisplaySettings.ContainsKey(ss.OptionID))
          {
            _configCurrDisplaySettings.Add(ss.OptionID, new CurrentControlSetting(ss.ItemID, addrNValues));
          }
          else
          {
            _configCurrDisplaySettings[ss.OptionID] = new CurrentControlSetting(ss.ItemID, addrNValues);
          }
        }
      }
      catch (Exception ex)
      {
        dialogService.Show(ex.Message);
      }
    }

    /// <summary>
    /// Parses the hex address and returns the file value stored for it, or null; "1A" looks up key
    /// 26, and malformed text throws.
    /// </summary>
    private string GetDefaultConfigAddrValue(string address)
    {
      int addr = int.Parse(address, System.Globalization.NumberStyles.HexNumber);

      if (!_fileSettings.ContainsKey(addr))
      {
        return null;
      }

      return _fileSettings[addr];
    }

    /// <summary>
    /// Current value for a hex address: from the reader table while reader values are in use, from
    /// the file table when IsCurrConfigFileStngs is set, null when absent; a malformed address
    /// throws.
    /// </summary>
    private string GetCurrentConfigAddrValue(string address)
    {
      int addr = int.Parse(address, System.Globalization.NumberStyles.HexNumber);

      if (!IsCurrConfigFileStngs)
      {
        if (!_regReaderCurrent.ContainsKey(addr))
        {
          return null;
        }

        return _regReaderCurrent[addr];
      }
      else
      {
        if (!_fileSettings.ContainsKey(addr))
        {
          return null;
        }

        return _fileSettings[addr];
      }
    }

    /// <summary>
    /// This will update the radio button and check button selection if user changes something manually.
    /// </summary>
    private void ConfigUpdateDifferencesFromDefault(object sender, RoutedEventArgs e)
    {
      try
      {
        Dictionary<string, DefaultControls> configXMLDefaultControls = _configXMLDefaultControls;

        // Ignores the events raised by the initial default selection.
        foreach (Control c in _initStartUpSelection)
        {
          if (c.Equals((Control)sender))
          {
            return;
          }
        }

        // The first Setting's option ID identifies which rows belong to this control.
        string senderOptionKey = ((List<Setting>)((Control)sender).DataContext).FirstOrDefault().OptionID;

        if (sender is RadioButton)
        {
          // Radio buttons count only for tracked options or communication mode, and only while
          // DisplayDefault is on. The newly checked button adds a row and the one that lost its
          // check removes the option's rows, so one row per option remains.
          if ((_configXMLDefaultControls.ContainsKey(senderOptionKey) || (senderOptionKey == ConfigExcepModes[0])) && DisplayDefault)
          {
            if (((bool)((RadioButton)sender).IsChecked) == true)
            {
              ConfigAddToDifferencesFromDefaultTab(sender, null, null);
            }
            else
            {
              ConfigRemoveAllFromOutputTextTab(senderOptionKey);
            }
          }
        }
        else if (sender is CheckBox)
        {
          // Check boxes: existing rows for the option are removed first, then a row describing the
          // new state is added.
          if (ConfigListItems.Count > 0)
          {
            ConfigRemoveAllFromOutputTextTab(senderOptionKey);
          }

          if (_configXMLDefaultControls.ContainsKey(senderOptionKey) && DisplayDefault)
          {
            ConfigAddToDifferencesFromDefaultTab(sender, null, null);
          }
        }
        else if (sender is ComboBoxItem)
        {
          // Called for the removed item and then for the added item of one selection change; the
          // removed one clears the option's rows and the added one adds a row.
          if (_configXMLDefaultControls.ContainsKey(senderOptionKey) && DisplayDefault)
          {
            if (((ComboBoxItem)sender).IsSelected)
            {
              ConfigAddToDifferencesFromDefaultTab(sender, null, null);
            }
            else
            {
              ConfigRemoveAllFromOutputTextTab(senderOptionKey);
            }
          }
        }
        else if (sender is Slider)
        {
          // The cast needs the event's old and new values. Rows for the option are removed unless
          // both equal the default, a row with the new value is added while DisplayDefault is on,
          // and the value is then stored as the current setting.
          RoutedPropertyChangedEventArgs<double> ee = (RoutedPropertyChangedEventArgs<double>)e;

          int senderDefaultOptionValue = (_configXMLDefaultControls[senderOptionKey].DefaultValue);
          if ((ee.OldValue != senderDefaultOptionValue) || (ee.NewValue != senderDefaultOptionValue))
          {
            ConfigRemoveAllFromOutputTextTab(senderOptionKey);
          }

          if (DisplayDefault)
          {
            ConfigAddToDifferencesFromDefaultTab(sender, null, null);
          }

          SetConfigItemTrackValue(((Slider)sender).DataContext, ((Slider)sender).Value);
        }
      }
      catch (Exception ex)
      {
        dialogService.Show(ex.Message);
      }
    }

    /// <summary>
    /// Adds a row to the differences list in one of two ways. With a control, the row text is the
    /// item's localized output text (check boxes use the checked or unchecked variant, plain text
    /// is the fallback, and sliders append " - value"), and the row keeps the control for resets
    /// and for sending. With sender null it writes a bold, disabled prefix or suffix summary row
    /// whose option ID is the label PSStratWith and whose text is PSSlist.
    /// </summary>
    private void ConfigAddToDifferencesFromDefaultTab(object sender, string PSStratWith, string PSSlist)
    {
      try
      {
        ConfigListItem item = new ConfigListItem();

        if (sender != null)
        {
          // A control without a DataContext adds nothing.
          if (((Control)sender).DataContext == null)
          {
            return;
          }

          string senderRDButton = ((List<Setting>)((Control)sender).DataContext).FirstOrDefault().ItemID;
          item.ConfigOptionID = ((List<Setting>)((Control)sender).DataContext).FirstOrDefault().OptionID; // for option tab
          item.DisplayString = GetConfigStringLocale(senderRDButton, ConfigSettingsLocale.OutputText, false);

          if ((sender is CheckBox) && (_configXMLDefaultControls.ContainsKey(item.ConfigOptionID)))
          {
            if (((bool)((CheckBox)sender).IsChecked) == true)
            {
              item.DisplayString = GetConfigStringLocale(senderRDButton, ConfigSettingsLocale.OutputTextChecked, false);
            }
            else
            {
              item.DisplayString = GetConfigStringLocale(senderRDButton, ConfigSettingsLocale.OutputTextUnchecked, false);
            }
          }

          if (string.IsNullOrEmpty(item.DisplayString))
          {
            item.DisplayString = GetConfigStringLocale(senderRDButton, ConfigSettingsLocale.Text, false);
          }

          if (sender is Slider)
          {
            item.DisplayString = item.DisplayString + " - " + ((Slider)sender).Value.ToString();
          }

          item.DisplayControl = (Control)sender;
          ConfigListItems.Add(item);
        }
        else
        {
          item.PSFontWeight = "Bold";
          item.PSIsEnabled = false;
          item.DisplayString = PSSlist;
          item.ConfigOptionID = PSStratWith;

          // An existing summary row starting with the label is left alone when its text is
          // unchanged, replaced in place otherwise, and removed when the new text is only the
          // label, which happens once that side has no items. With label L, row "L<CR>" and new
          // text "L" remove the row.
          for (int p = 0; p < ConfigListItems.Count; p++)
          {
            if (ConfigListItems[p].DisplayString.StartsWith(PSStratWith))
            {
              if (ConfigListItems[p].DisplayString == PSSlist)
              {
                return;
              }

              ConfigListItems.RemoveAt(p);
              if (!PSStratWith.Equals(PSSlist))
              {
                ConfigListItems.Insert(p, item);
              }

              if (!ShowConfigChangeMsgBox)
              {
                ShowConfigChangeMsgBox = true;
              }

              return;
            }
          }

          // A new summary row is added only when the side has items. The suffix row goes after an
          // existing prefix row at index 0 and everything else to the top, so the summary rows
          // lead the list in prefix, suffix order.
          if (!string.IsNullOrEmpty(PSSlist) && !PSStratWith.Equals(PSSlist))
          {
            if ((ConfigListItems.Count > 0) && (ConfigListItems[0].ConfigOptionID.Equals(ConfigPSDiffTabStrings[0])) && (PSStratWith.Equals(ConfigPSDiffTabStrings[1])))
            {
              ConfigListItems.Insert(1, item);
            }
            else
            {
              ConfigListItems.Insert(0, item);
            }
          }
        }

        // Any added row makes the next discard ask the user again.
        if (!ShowConfigChangeMsgBox)
        {
          ShowConfigChangeMsgBox = true;
        }
      }
      catch (Exception ex)
      {
        dialogService.Show(ex.Message);
      }
    }

    /// <summary>
    /// Removes the rows of one option, or, with no option ID, all rows whose PSIsEnabled is true;
    /// the summary rows built above have it false and stay. With UpdateUIBack each control is first
    /// reset to its XML default. Works on a copied array so rows can be removed while looping, and
    /// returns true when any row matched.
    /// </summary>
    private bool ConfigRemoveAllFromOutputTextTab(string optionID=null, bool UpdateUIBack = false)
    {
      try
      {
        ConfigListItem[] items = !string.IsNullOrEmpty(optionID) ?
          ConfigListItems.Where(i => i.ConfigOptionID.CompareTo(optionID) == 0).ToArray() : ConfigListItems.Where(i => i.PSIsEnabled.CompareTo(true) == 0).ToArray();
        if (items.Count() > 0)
        {
          foreach (ConfigListItem item in items)
          {
            if (UpdateUIBack)
            {
              ConfigUIUpdateOnOutputListChange(item);
            }
            else
            {
              ConfigListItems.Remove(item);
            }
          }
          return true;
        }
      }
      catch (Exception ex)
      {
        dialogService.Show(ex.Message);
      }

      return false;
    }

    /// <summary>
    /// Reevaluates every dependency rule against the current settings. A failing rule hides (hidden
    /// rules, together with the group box) or disables its control, and that control's difference
    /// row is removed and the control reset to its default. A passing rule shows the control again
    /// or, when its enabled state changes, restores the value the reader reported through
    /// CheckNAddToDifferencesTab. The enabled state is set to the result last.
    /// </summary>
    private void EnableDisableDependencyItems()
    {
      try
      {
        bool currentDefault = DisplayDefault;
        foreach (DependencyItems d in _configDependencyItems)
        {
          bool eval = ConfigSettingsValueCompare(d.NameAndDependencies, d.DependentType);

          if ((!eval && d.Hidden) || (!eval && ((Control)d.DependentItem).IsEnabled))
          {
            if (d.Hidden)
            {
              ((Control)d.DependentItem).Visibility = Visibility.Collapsed;
            }
            else
            {
              ((Control)d.DependentItem).IsEnabled = eval;
            }

            // Resetting the control raises its change handlers; DisplayDefault off keeps them from
            // adding a row, and the previous value is restored afterwards.
            DisplayDefault = false;
            UpdateConfigListBoxDependentItems(d.DependentItem);
            DisplayDefault = currentDefault;

            //groupbox
            if (d.Hidden)
            {
              d.GroupBox.Visibility = Visibility.Collapsed;
            }
          }
          else
          {
            // Also covers a hidden rule that passes again: the control and its group box are shown
            // and the reader's value restored.
            if (((Control)d.DependentItem).Visibility == Visibility.Collapsed)
            {
              ((Control)d.DependentItem).Visibility = Visibility.Visible;
              d.GroupBox.Visibility = Visibility.Visible;
              CheckNAddToDifferencesTab((d.DependentItem));
            }
            else
            {
              if (((Control)d.DependentItem).IsEnabled != eval)
              {
                CheckNAddToDifferencesTab(d.DependentItem);
              }
            }

            ((Control)d.DependentItem).IsEnabled = eval;
          }
        }
      }
      catch (Exception ex)
      {
        dialogService.Show(ex.Message);
      }
    }

    /// <summary>
    /// Tests a rule against _configCurrDisplaySettings. An option counts when its chosen item's ID
    /// is one of the rule's dependency names; for each register entry of that name with the same
    /// address, every required value must be among the current values. AND and Root rules return
    /// false at the first mismatch, OR and Root rules return true after the first listed item
    /// found, and the result is false when no listed item is chosen, true otherwise. Example: a
    /// Root rule for item X requiring "1" at address A passes when X is chosen and holds "1" at A.
    /// </summary>
    private bool ConfigSettingsValueCompare(Dictionary<string, List<DependencySubSetting>> nameDependencies, ConfigDependencyType dependentType)
    {
      bool returnValueChecked = false;
      bool NameMatchFound = false;
      try
      {
        foreach (CurrentControlSetting cc in _configCurrDisplaySettings.Values)
        {
          if (nameDependencies.ContainsKey(cc.ControlID))
          {
            returnValueChecked = true;
            NameMatchFound = true;
            foreach (DependencySubSetting ss in nameDependencies[cc.ControlID])
            {
              foreach (SettingAddrNValues ssi in cc.Stngs)
              {
                if (ssi.Address.CompareTo(ss.Address) == 0)
                {
                  if (ss.DependentValue.Except(ssi.Values, new SettingValueComparer()).Any())
                  {
                    if (dependentType == ConfigDependencyType.AND || dependentType == ConfigDependencyType.Root)
                    {
                      return false;
                    }
                  }
                }
              }
            }

            if ((dependentType == ConfigDependencyType.OR) || (dependentType == ConfigDependencyType.Root))
            {
              return returnValueChecked;
            }
          }
        }
      }
      catch (Exception ex)
      {
        dialogService.Show(ex.Message);
      }

      //This switch is here to handle situations when image size and section and data off config. are off at POR
      if (!NameMatchFound)
      {
        return returnValueChecked;
      }
      else
      {
        return NameMatchFound;
      }
    }

    /// <summary>
    /// Restores a dependent control to the state the reader reported: the recorded combo box item
    /// is selected when its value is nonzero, a check box is checked when its value is nonzero, a
    /// slider gets the value, and the recorded radio button is checked. The communication mode
    /// option and options without a reader record are left alone. Any change raises the control's
    /// handler, which updates the differences list as for a user change.
    /// </summary>
    private void CheckNAddToDifferencesTab(object dependentItem)
    {
      try
      {
        string optionKey;
        if (dependentItem is ComboBox)
        {
          foreach (ComboBoxItem cbItem in ((ComboBox)dependentItem).Items)
          {
            optionKey = ((List<Setting>)cbItem.DataContext).FirstOrDefault().OptionID;
            if (_configReaderCurrentControls.ContainsKey(optionKey))
            {
              if (cbItem.Equals(_configReaderCurrentControls[optionKey].Item))
              {
                // Only the item recorded for the option changes; the other items of the ComboBox
                // are left as they are.
                cbItem.IsSelected = _configReaderCurrentControls[optionKey].DefaultValue != 0 ? true : false;
              }
            }
          }
          return;
        }

        if (((Control)dependentItem).DataContext == null)
        {
          return;
        }

        optionKey = ((List<Setting>)((Control)dependentItem).DataContext).FirstOrDefault().OptionID;

        if (dependentItem is CheckBox)
        {
          if (_configReaderCurrentControls.ContainsKey(optionKey))
          {
            var isDefault = _configReaderCurrentControls[optionKey].DefaultValue != 0 ? true : false;
            if (((CheckBox)dependentItem).IsChecked != isDefault)
            {
              ((CheckBox)dependentItem).IsChecked = isDefault;
            }
          }
        }
        else if (dependentItem is Slider)
        {
          if (_configReaderCurrentControls.ContainsKey(optionKey))
          {
            ((Slider)dependentItem).Value = _configReaderCurrentControls[optionKey].DefaultValue;
          }
        }
        else if (dependentItem is RadioButton)
        {
          if (optionKey != ConfigExcepModes[0])
          {
            if (_configReaderCurrentControls.ContainsKey(optionKey))
            {
              if (dependentItem.Equals(_configReaderCurrentControls[optionKey].Item))
              {
                var isDefault = _configReaderCurrentControls[optionKey].DefaultValue != 0 ? true : false;
                if (((RadioButton)dependentItem).IsChecked != isDefault)
                {
                  ((RadioButton)dependentItem).IsChecked = isDefault;
                }
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        dialogService.Show(ex.Message);
      }
    }

    /// <summary>
    /// Finds the first difference row whose control is this control, or the ComboBox's selected
    /// item, then resets that control and removes the row.
    /// </summary>
    private void UpdateConfigListBoxDependentItems(object control)
    {
      try
      {
        Control dependentItem = (Control)control;

        foreach (ConfigListItem item in ConfigListItems)
        {
          if (item.DisplayControl != null)
          {
            if (dependentItem is ComboBox)
            {
              if (item.DisplayControl.Equals(((ComboBox)dependentItem).SelectedItem))
              {
                ConfigUIUpdateOnOutputListChange(item);
                return;
              }
            }
            else
            {
              if (item.DisplayControl.Equals(dependentItem))
              {
                ConfigUIUpdateOnOutputListChange(item);
                return;
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        dialogService.Show(ex.Message);
      }
    }

    /// <summary>
    /// Puts the row's control back to its XML default and removes the row. Check boxes get the
    /// recorded state, the option's default radio button is checked, the default combo box item is
    /// selected because its recorded value is 0, and sliders get the recorded value. For
    /// communication mode the row's button is unchecked and the "No Change" button checked instead.
    /// Options without a default record only lose the row. Callers that want no new rows switch
    /// DisplayDefault off first.
    /// </summary>
    private void ConfigUIUpdateOnOutputListChange(ConfigListItem item)
    {
      try
      {
        Dictionary<string, DefaultControls> configXMLDefaultControls = _configXMLDefaultControls;
        string optionKey;
        if (item.DisplayControl is CheckBox)
        {
          CheckBox temp_rd = (CheckBox)item.DisplayControl;
          optionKey = ((List<Setting>)(temp_rd.DataContext)).First().OptionID;
          if (configXMLDefaultControls.ContainsKey(optionKey))
          {
            temp_rd.IsChecked = configXMLDefaultControls[optionKey].DefaultValue != 0;
          }
        }
        else if (item.DisplayControl is RadioButton)
        {
          RadioButton temp_rd = (RadioButton)item.DisplayControl;
          optionKey = ((List<Setting>)(temp_rd.DataContext)).First().OptionID;

          if (optionKey == ConfigExcepModes[0])
          {
            temp_rd.IsChecked = false;
            DefaultControls dControls = new DefaultControls(_configAllControls["CommNoChange"].First(), 1);
            ((RadioButton)dControls.Item).IsChecked = true;
          }
          else
          {
            if (configXMLDefaultControls.ContainsKey(optionKey))
            {
              ((RadioButton)(configXMLDefaultControls[optionKey].Item)).IsChecked = configXMLDefaultControls[optionKey].DefaultValue != 0;
            }
          }
        }
        else if (item.DisplayControl is ComboBoxItem)
        {
          optionKey = ((List<Setting>)(((ComboBoxItem)item.DisplayControl).DataContext)).First().OptionID;
          if (configXMLDefaultControls.ContainsKey(optionKey))
          {
            ((ComboBoxItem)(configXMLDefaultControls[optionKey].Item)).IsSelected = configXMLDefaultControls[optionKey].DefaultValue == 0;
          }
        }
        else if (item.DisplayControl is Slider)
        {
          Slider temp_rd = (Slider)item.DisplayControl;
          optionKey = ((List<Setting>)(temp_rd.DataContext)).First().OptionID;
          if (configXMLDefaultControls.ContainsKey(optionKey))
          {
            temp_rd.Value = configXMLDefaultControls[optionKey].DefaultValue;
          }
        }

        ConfigListItems.Remove(item);
      }
      catch (Exception ex)
      {
        dialogService.Show(ex.Message);
      }
    }

    /// <summary>
    /// Adds one reset-defaults row unless one is already among the first three rows. It goes after
    /// any prefix or suffix summary rows found there: with rows [prefix summary, suffix summary,
    /// other] it is inserted at index 2. GetModifiedMnemonicSettings turns this row into
    /// recallDefaults.
    /// </summary>
    private void ConfigAddResetConfig()
    {
      try
      {
        int indexPos = 0;
        for (int p = 0; (p < ConfigListItems.Count) && (p < 3); p++)
        {
          string configOptionId = (ConfigListItems[p].ConfigOptionID);

          if (configOptionId.Equals("ResetDefaults"))
          {
            return;
          }
          else if (configOptionId.Equals(ConfigPSDiffTabStrings[0]) || configOptionId.Equals(ConfigPSDiffTabStrings[1]))
          {
            indexPos = p + 1;
          }
        }

        ConfigListItem item = new ConfigListItem();
        item.DisplayString = LocalResources.MainWindowRes.ConfigurationResetBtnTabText;
        item.ConfigOptionID = "ResetDefaults";

        ConfigListItems.Insert(indexPos, item);
      }
      catch (Exception ex)
      {
        dialogService.Show(ex.Message + "Function :ConfigAddResetConfig");
      }
    }

    #region Prefix and Suffix

    /// <summary>
    /// Removes the non-header prefix items, suffix items or both; bold header rows always stay.
    /// Each removal raises CollectionChanged, which rewrites the summary rows.
    /// </summary>
    private void ConfigClearPSListBoxItems(ConfigPSState nPrefixSuffix = ConfigPSState.Both)
    {
      try
      {
        List<ConfigPSListItem> PSItems = null;

        switch (nPrefixSuffix)
        {
          case ConfigPSState.Prefix:
            PSItems = ConfigPSListItems.Where(i => i.PSFontWeight != "Bold" && i.IsPrefix).ToList();
            break;
          case ConfigPSState.Suffix:
            PSItems = ConfigPSListItems.Where(i => i.PSFontWeight != "Bold" && !i.IsPrefix).ToList();
            break;
          default: // for both
            PSItems = ConfigPSListItems.Where(i => i.PSFontWeight != "Bold").ToList();
            break;
        }

        foreach (ConfigPSListItem PSTab in PSItems)
        {
          ConfigPSListItems.Remove(PSTab);
        }
      }
      catch (Exception ex)
      {
        dialogService.Show(ex.Message + "ConfigClearPSListBoxItems");
      }
    }

    /// <summary>
    /// Builds a delete marker row for one side: its text passes through
    /// DLUtility.FormatElementData, its code is the given text, and IsResetOrDel marks it for
    /// removal once a real item arrives on that side.
    /// </summary>
    private void ConfigAddDefPSBtnsToLstBox(bool isPrefix, string displayString, string formatHexVal)
    {
      ConfigPSListItem item = new ConfigPSListItem();
      item.DisplayString = DLUtility.FormatElementData(displayString);
      item.FormatHexValue = formatHexVal;
      item.IsPrefix = isPrefix;
      item.IsResetOrDel = true;
      ConfigAddPSToOutputLstBox(item, isPrefix);
    }

    /// <summary>
    /// Prefix items go just before the decode data header, after earlier prefix items; suffix items
    /// go at the end, after the suffix header. The resulting order is prefix header, prefix items,
    /// decode data header, suffix header, suffix items. Without the decode data header the lookup
    /// throws and the error is shown.
    /// </summary>
    private void ConfigAddPSToOutputLstBox(ConfigPSListItem item, bool isPrefix)
    {
      try
      {
        item.IsPrefix = isPrefix;
        if (isPrefix)
        {
          ConfigPSListItem[] prefixItem = ConfigPSListItems.Where(i => i.PSFontWeight == "Bold" && i.DisplayString == ConfigPSDefualts[1]).ToArray();
          int indexbold = ConfigPSListItems.IndexOf(prefixItem[0]);
          ConfigPSListItems.Insert(indexbold, item);
        }
        else
        {
          ConfigPSListItems.Add(item);
        }

        UpdatePSListToDifferenceTab();
      }
      catch (Exception ex)
      {
        dialogService.Show(ex.Message + "ConfigAddPSToOutputLstBox");
      }
    }

    /// <summary>
    /// Headers never move, and index 1 cannot move up because index 0 is the prefix header. An item
    /// right below the suffix header jumps two places, past that header and the decode data header,
    /// and becomes the last prefix item: [P, p1, D, S, s1] becomes [P, p1, s1, D, S]. Delete
    /// markers on the prefix side are then removed.
    /// </summary>
    private void moveUpButton_Config_Click()
    {
      try
      {
        if (ConfigPSListItems[ConfigPSListSelectedIndex].PSFontWeight == "Bold")
        {
          return;
        }

        if (ConfigPSListSelectedIndex > 1)
        {
          ConfigPSListItem item = ConfigPSListItems[ConfigPSListSelectedIndex - 1];
          if ((item.DisplayString == ConfigPSDefualts[2]) && (item.PSFontWeight == "Bold"))
          {
            moveItemsUpAndDown(ConfigPSListItems, true, 2);
            ConfigPSListItems[ConfigPSListSelectedIndex].IsPrefix = true;
            ConfigCheckNRemoveDelResetItems(true);
          }
          else
          {
            moveItemsUpAndDown(ConfigPSListItems, true, 1);
          }
        }
      }
      catch (Exception ex)
      {
        dialogService.Show(ex.Message + "moveUpButton_Config_Click");
      }
    }

    /// <summary>
    /// Mirror of moving up: the last prefix item, directly above the decode data header, moves two
    /// places and becomes the first suffix item, so [P, p1, D, S, s1] becomes [P, D, S, p1, s1].
    /// The last row cannot move down.
    /// </summary>
    private void moveDownButton_Config_Click()
    {
      try
      {
        if (ConfigPSListItems[ConfigPSListSelectedIndex].PSFontWeight == "Bold")
        {
          return;
        }

        if (ConfigPSListSelectedIndex < (ConfigPSListItems.Count - 1))
        {
          ConfigPSListItem item = ConfigPSListItems[ConfigPSListSelectedIndex + 1];
          if ((item.DisplayString == ConfigPSDefualts[1]) && (item.PSFontWeight == "Bold"))
          {
            moveItemsUpAndDown(ConfigPSListItems, false, 2);
            ConfigPSListItems[ConfigPSListSelectedIndex].IsPrefix = false;
            ConfigCheckNRemoveDelResetItems(false);
          }
          else
          {
            moveItemsUpAndDown(ConfigPSListItems, false, 1);
          }
        }
      }
      catch (Exception ex)
      {
        dialogService.Show(ex.Message + "moveDownButton_Config_Click");
      }
    }

    /// <summary>
    /// Moves the selected row by noOfPos places in the given direction with
    /// ObservableCollection.Move; an out-of-range target throws and the error is shown.
    /// </summary>
    private void moveItemsUpAndDown(ObservableCollection<ConfigPSListItem> configPSListItems, bool operationUP, int noOfPos)
    {
      try
      {
        if (operationUP)
        {
          configPSListItems.Move(ConfigPSListSelectedIndex, ConfigPSListSelectedIndex - noOfPos);
        }
        else
        {
          configPSListItems.Move(ConfigPSListSelectedIndex, ConfigPSListSelectedIndex + noOfPos);
        }
      }
      catch (Exception ex)
      {
        dialogService.Show(ex.Message);
      }
    }

    /// <summary>
    /// Removes the delete marker rows on one side, copying the matches first so the collection can
    /// change during the loop.
    /// </summary>
    private void ConfigCheckNRemoveDelResetItems(bool isPrefix)
    {
      foreach (ConfigPSListItem item in ConfigPSListItems.Where(i => i.PSFontWeight != "Bold" && i.IsPrefix == isPrefix && i.IsResetOrDel).ToList())
      {
        ConfigPSListItems.Remove(item);
      }
    }
      
    #endregion

    #endregion

    #region Configuration Get/Set Buttons

    /// <summary>
    /// Returns false only when there are difference rows or prefix/suffix items, the prompt is
    /// armed and the user answers No; otherwise true, meaning the caller may discard the current
    /// state.
    /// </summary>
    public bool CheckForConfigTabChanges()
    {
      var listOfPS = ConfigPSListItems.Where(i => i.PSFontWeight != "Bold").ToList();
      if (ConfigListItems.Count > 0 || listOfPS.Count > 0)
      {
        if (ShowConfigChangeMsgBox && (wpfDialogService.Show(LocalResources.MainWindowRes.ConfigTabUnsavedSettings,
            Resources.WindowTitle, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) ==
            MessageBoxResult.No))
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Runs after the file chooser's OK. The short await returns control to the caller before the
    /// work starts. Dependency rules are cleared because the rebuild adds them again, difference
    /// rows are reset to their defaults, file mode is set and the tree rebuilt from the chosen
    /// file.
    /// </summary>
    private async void ConfigFileChooserOnOK(object sender, EventArgs eventArgs)
    {
      await Task.Delay(50);
      this._configDependencyItems.Clear();
      ConfigRemoveAllFromOutputTextTab(null, true);

      IsCurrConfigFileStngs = true;
      ConfigGetStngsVisibility = System.Windows.Visibility.Collapsed;
      CurrentConfigStngLabel = CheckIfCurrentModelMatchTree() + " " + LocalResources.MainWindowRes.ConfigFromFileLblContent;
      ConfigReaderSelectionChanged(ConfigXMLFileCtrls[this._configXMLFileCtrlSelIndex].DataContext);
    }

    /// <summary>
    /// Returns the model of the chosen file, or empty when none is chosen, and sets
    /// IsTreeMatchCurrentReaderModel to whether it equals the connected device's model.
    /// </summary>
    private string CheckIfCurrentModelMatchTree()
    {
      if (_configXMLFileCtrlSelIndex < 0)
      {
        return string.Empty;
      }

      string selectedModel = ConfigXMLFileCtrls[_configXMLFileCtrlSelIndex].Content.ToString();
      IsTreeMatchCurrentReaderModel = CurrentDevice != null && selectedModel == CurrentDevice.ModelName;
      return selectedModel;
    }

    /// <summary>
    /// Reads the reader's settings into the UI. With no file chosen past index 0, the file for the
    /// device model is picked; the tree is rebuilt with IsCurrConfigFileStngs true so the build
    /// reads file tables, then reader values are switched on and the reader's reply awaited.
    /// </summary>
    private async void ConfigGetStngsFromReader()
    {
      ReaderOperation = true;
      _configDependencyItems.Clear();

      if (_configXMLFileCtrlSelIndex <= 0)
      {
        IsSupportConfigXMLFound(true);
      }

      IsCurrConfigFileStngs = true;

      // With buttons present, this checks the best matching file, and its Checked handler updates
      // the index used on the next line.
      LoadConfigurationTree(this.CurrentDevice);
      ConfigReaderSelectionChanged(ConfigXMLFileCtrls[this._configXMLFileCtrlSelIndex].DataContext);

      IsCurrConfigFileStngs = false;
      await LoadReaderConfigSettings();

      ReaderOperation = false;
    }

    /// <summary>
    /// Returns true, and sets SupportConfigXMLFound, when some file button's model equals the
    /// device model; with setCurrentIndex the first such button becomes the chosen file. A false
    /// result leaves SupportConfigXMLFound as it was.
    /// </summary>
    private bool IsSupportConfigXMLFound(bool setCurrentIndex)
    {
      if (CurrentDevice != null)
      {
        string readerModel = CurrentDevice.ModelName;

        foreach (RadioButton readerSupportModel in ConfigXMLFileCtrls)
        {
          if (0 == readerSupportModel.Content.ToString().CompareTo(readerModel))
          {
            if (setCurrentIndex)
            {
              _configXMLFileCtrlSelIndex = ConfigXMLFileCtrls.IndexOf(readerSupportModel);
            }


            return SupportConfigXMLFound = true;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// GetConfigSettings is set before the command goes out, since TerminalDataConfig signals the
    /// event only while it is true; it stays set through LoadReaderPS so those replies signal too.
    /// After the replies, the reader's values are recorded per control and applied to the UI, and
    /// the labels and status show the reader as source.
    /// </summary>
    private async Task LoadReaderConfigSettings()
    {
      CurrentDevice.GetConfigSettings = true;
      CurrentDevice.TerminalSendData("CFG");

      // Waits for TerminalDataConfig to signal that the CFG response has arrived. WaitOne blocks
      // the calling thread for up to 100 ms on each pass, and Task.Delay yields between polls.
      // A reader that gives no answer within ConfigReplyPolls polls (about 15 s) ends the wait,
      // and nothing is loaded.
      int polls = 0;
      // TerminalDataConfig queues its work on the application dispatcher; when this loop runs on
      // that dispatcher's thread, the reply can only be handled and the event set during the
      // Task.Delay awaits.
      while (!ConfigAutoEvent.WaitOne(100))
      {
        if (++polls == ConfigReplyPolls)
        {
          CurrentDevice.GetConfigSettings = false;
          return;
        }
        await Task.Delay(200);
      }
      await LoadReaderPS();

      CurrentDevice.GetConfigSettings = false;

      ConfigUpdate8200ReaderCurrentCtrls();
      ConfigUpdateUI8200();

      ConfigGetStngsVisibility = System.Windows.Visibility.Collapsed;
      SelectedConfigTabIndex = 0;
      IsTreeMatchCurrentReaderModel = true;
      CurrentConfigStngLabel = CurrentDevice.ModelName + " " + LocalResources.MainWindowRes.ConfigFromReaderLblContent;
      CurrentDevice.SB_DeviceStatus = LocalResources.MainWindowRes.StausGetConfigSuccess;
    }

    /// <summary>
    /// Tells SaveConfigurationsFromUpdateBuffer whether an incoming reply belongs to the prefix
    /// query, the suffix query or neither.
    /// </summary>
    private ConfigReaderStngQuery configStngQuery;

    /// <summary>
    /// How many times a configuration query polls for the reader's answer before it gives up.
    /// </summary>
    private const int ConfigReplyPolls = 50;

    /// <summary>
    /// Queries the prefix, then the suffix. The query state is set before each command, and
    /// TerminalDataConfig parses a reply before it sets the event, so each reply is parsed under
    /// the state of its own query. A prefix timeout skips the suffix query; the suffix wait ends on
    /// a reply or after ConfigReplyPolls polls, and the state returns to None either way.
    /// </summary>
    private async Task LoadReaderPS()
    {
      configStngQuery = ConfigReaderStngQuery.Prefix;
      CurrentDevice.TerminalSendData("CDOPGPX");
      // As for CFG, a reader that does not answer within ConfigReplyPolls polls ends the query.
      int polls = 0;
      while (!ConfigAutoEvent.WaitOne(100))
      {
        if (++polls == ConfigReplyPolls)
        {
          configStngQuery = ConfigReaderStngQuery.None;
          return;
        }
        await Task.Delay(200);
      }

      configStngQuery = ConfigReaderStngQuery.Suffix;
      CurrentDevice.TerminalSendData("CDOPGSX");
      polls = 0;
      // Here the count check is part of the loop condition, so a timeout simply falls through to
      // the reset below.
      while (!ConfigAutoEvent.WaitOne(100) && ++polls < ConfigReplyPolls)
      {
        await Task.Delay(200);
      }

      configStngQuery = ConfigReaderStngQuery.None;
    }

    /// <summary>
    /// Send settings to reader
    /// </summary>
    private async void ConfigSendStngsToReader()
    {
      
      List<KeyValuePair<string, RegValues>> mnemonicSttings;
      List<SettingValue> addStngs = new List<SettingValue>();

      ReaderOperation = true;
      bool recallDefaults;
      mnemonicSttings = GetModifiedMnemonicSettings(out recallDefaults, ref addStngs);
      // The settings are written in the file format used for saving, to a fixed name in the temp
      // folder, then replayed to the reader and deleted.
      string filePath = Path.GetTempPath() + "configsettingsTemp.crccs";
      CrbFile.SaveConfigurationCR82000(filePath, mnemonicSttings, addStngs, GetPrefixList(), GetSuffixList(), CurrentDevice.ModelName, recallDefaults);

      await DownloadFile_crccs(CurrentDevice, filePath);
      System.IO.File.Delete(filePath);

      CurrentDevice.SB_DeviceStatus = LocalResources.MainWindowRes.StatusSendConfigSuccess;
      ReaderOperation = false;
    }

    /// <summary>
    /// Turns the differences list into address/value pairs. Each row with a control yields, for
    /// every Setting of the control, one pair per address entry of the option's current setting.
    /// Underscores in addresses become S, so "AB_C" becomes "ABSC". bitCommand sends bitValue with
    /// command Q for value "0", O for any other value, or the stored commandChar; bitRange sends
    /// twice the value in hex with O, so "5" becomes "A". A reset row sets recallDefaults, summary
    /// rows are skipped, and an option without a current setting throws.
    /// </summary>
    public List<KeyValuePair<string, RegValues>> GetModifiedMnemonicSettings(out bool recallDefaults, ref List<SettingValue> lstAddStngs)
    {
      List<KeyValuePair<string, RegValues>> retMnemonicValues = new List<KeyValuePair<string, RegValues>>();
      recallDefaults = false;
      foreach (ConfigListItem item in ConfigListItems)
      {
        if (item.DisplayControl != null)
        {
          foreach (Setting configItem in (List<Setting>)item.DisplayControl.DataContext)
          {
            foreach (SettingAddrNValues addrNValue in _configCurrDisplaySettings[configItem.OptionID].Stngs)
            {
              string Address = addrNValue.Address.Replace("_", "S");
              string Value = null;
              string Command = null;

              if (addrNValue.ValueType.CompareTo(ConfigSettingsValueType.mnemonic.ToString()) == 0)
              {
                Value = addrNValue.Values.Find(x => x.Name == "value").Value;
              }

              if (addrNValue.ValueType.CompareTo(ConfigSettingsValueType.value.ToString()) == 0)
              {
                Value = addrNValue.Values.Find(x => x.Name == "value").Value;
              }

              if (addrNValue.ValueType.CompareTo(ConfigSettingsValueType.bitCommand.ToString()) == 0)
              {
                Value = addrNValue.Values.Find(x => x.Name == "bitValue").Value;

                SettingValue varI = addrNValue.Values.Find(x => x.Name == "value");
                if (varI != null)
                {
                  Command = (varI.Value == "0") ? "Q" : "O";
                }
                else
                {
                  Command = addrNValue.Values.Find(x => x.Name == "commandChar").Value;
                }
              }

              if (addrNValue.ValueType.CompareTo(ConfigSettingsValueType.bitRange.ToString()) == 0)
              {
                Value = (int.Parse(addrNValue.Values.Find(x => x.Name == "value").Value) * 2).ToString("X");
                Command = "O";
              }

              // This one address gets its value wrapped in double quotes.
              if (Address == "LAINSAL")
              {
                Value = '"' + Value + '"';
              }

              retMnemonicValues.Add(new KeyValuePair<string, RegValues>(Address, new RegValues(Value, Command)));
            }
          }
        }
        else
        {
          if (item.ConfigOptionID.Equals("ResetDefaults"))
          {
            recallDefaults = true;
          }
        }
      }

      return retMnemonicValues;
    }

    /// <summary>
    /// Sends a configuration file line by line: text after "//" is dropped, the rest trimmed, and
    /// empty lines or lines starting with ";" skipped, with 500 ms between commands, so "ABC //
    /// note" sends "ABC". Returns false after showing the error when reading fails.
    /// </summary>
    public async Task<bool> DownloadFile_crccs(CodeDevice reader, string filePath)
    {
      try
      {
        var fileReader = new StreamReader(filePath);
        string line;
        while ((line = fileReader.ReadLine()) != null)
        {
          if (line.Length > 0)
          {
            line = line.Split(new[] { "//" }, StringSplitOptions.None)[0].Trim();
            if (!string.IsNullOrEmpty(line) && !line.StartsWith(";"))
            {
              reader.TerminalSendData(line);
              await Task.Delay(500);
            }
          }
        }

        fileReader.Close();

        return true;
      }
      catch (Exception ex)
      {
        dialogService.Show(ex.Message);
        return false;
      }
    }

    /// <summary>
    /// Codes of the prefix items in list order, header rows excluded.
    /// </summary>
    private List<string> GetPrefixList()
    {
      List<string> prefixHexValues = new List<string>();
      foreach (ConfigPSListItem psItem in ConfigPSListItems.Where(i => i.PSFontWeight != "Bold" && i.IsPrefix).ToList())
      {
        prefixHexValues.Add(psItem.FormatHexValue);
      }

      return prefixHexValues;
    }

    /// <summary>
    /// Codes of the suffix items in list order, header rows excluded.
    /// </summary>
    private List<string> GetSuffixList()
    {
      List<string> suffixHexValues = new List<string>();
      foreach (ConfigPSListItem psItem in ConfigPSListItems.Where(i => i.PSFontWeight != "Bold" && !i.IsPrefix).ToList())
      {
        suffixHexValues.Add(psItem.FormatHexValue);
      }

      return suffixHexValues;
    }

    /// <summary>
    /// Clear all resets every difference row to its default (only while the differences tab is
    /// shown) and always removes all prefix/suffix items. Clear one resets the selected difference
    /// rows, or, on the other tab, removes the prefix/suffix row at the selected index.
    /// </summary>
    private void ClearConfigListItems(bool ClearAll = true)
    {
      if (ClearAll)
      {
        if (SelectedConfigTab == ConfigTabItems.configDifferenceFrmDefault)
        {
          DisplayDefault = false;
          ConfigRemoveAllFromOutputTextTab(null, true);
          DisplayDefault = true;
        }

        ConfigClearPSListBoxItems();
      }
      else
      {
        if (SelectedConfigTab == ConfigTabItems.configDifferenceFrmDefault)
        {
          // Summary rows are bold and never reset here.
          var items = ConfigListItems.Where(i => i.PSFontWeight != "Bold" && i.IsSelected).ToList();
          if (items.Count() > 0)
          {
            DisplayDefault = false;
            foreach (ConfigListItem item in items)
            {
              ConfigUIUpdateOnOutputListChange(item);
            }
            DisplayDefault = true;
          }
        }
        else
        {
          ConfigPSListItems.Remove(ConfigPSListItems[ConfigPSListSelectedIndex]);
        }
      }
    }    

    /// <summary>
    /// Writes the differences and prefix/suffix codes to the chosen file for the device model, or
    /// "cr8000" with no device, and disarms the unsaved-changes prompt; a cancelled dialog writes
    /// nothing.
    /// </summary>
    public void SaveConfigurationFile()
    {
      String fileName = wpfDialogService.ShowSaveFileDialog(LocalResources.MainWindowRes.ConfigurationFileFilter8200, LocalResources.MainWindowRes.SaveConfigTitle, true);

      if (!string.IsNullOrEmpty(fileName))
      {
        string modelName = CurrentDevice == null ? "cr8000" : CurrentDevice.ModelName;

        bool recallDefaults = false;
        List<SettingValue> lstAddStngs = new List<SettingValue>();
        List<KeyValuePair<string, RegValues>> mnemonicSttings = GetModifiedMnemonicSettings(out recallDefaults, ref lstAddStngs);

        CrbFile.SaveConfigurationCR82000(fileName, mnemonicSttings, lstAddStngs,  GetPrefixList(), GetSuffixList(), modelName, recallDefaults);
        ShowConfigChangeMsgBox = false;
      }
    }

    /// <summary>
    /// After confirming that unsaved changes may be dropped, resets every row and control to its
    /// default, clears the prefix/suffix items, copies the file's settings into _fileSettings8200
    /// and switches to file mode before applying them; prefix and suffix come from the CDOP_PX and
    /// CDOP_SX entries when present.
    /// </summary>
    private void LoadConfigurationFile()
    {
      try
      {
        bool confirmToClearRest = CheckForConfigTabChanges();
        if (!confirmToClearRest)
        {
          return;
        }

        String fileName = wpfDialogService.ShowOpenFileDialog(LocalResources.MainWindowRes.ConfigurationFileFilter8200, LocalResources.MainWindowRes.LoadConfigTitle);

        if (!string.IsNullOrEmpty(fileName))
        {
          DisplayDefault = false;
          ConfigRemoveAllFromOutputTextTab(null, true);
          DisplayDefault = true;
          ConfigClearPSListBoxItems();
          // Emptied before copying, so no value of an earlier file remains.
          _fileSettings8200.Clear();
          var cr8200Rdr = CrbFile.Load8200(fileName);
          IsCurrConfigFileStngs = true;
          foreach (string sss in cr8200Rdr.Settings8200.Keys)
          {
            _fileSettings8200[sss] = cr8200Rdr.Settings8200[sss];
          }

          ConfigUpdateUI8200();

          if (_fileSettings8200.ContainsKey("CDOP_PX"))
          {
            ConfigPrefixSuffix(_fileSettings8200["CDOP_PX"], true);
          }

          if (_fileSettings8200.ContainsKey("CDOP_SX"))
          {
            ConfigPrefixSuffix(_fileSettings8200["CDOP_SX"], false);
          }
        }
      }
      catch (Exception ex)
      {
        dialogService.Show(ex.Message);
      }
    }

    #region 8200/8600
    /// <summary>
    /// Records per option which control matches the reader's reply: a check box with 1 or 0; a
    /// slider with the reply read as decimal or hex and divided by the multiplier, so 30 with
    /// multiplier 10 gives 3; and with 1 the first radio button or combo box item whose settings
    /// all equal the reader's. CheckNAddToDifferencesTab restores dependent controls from this
    /// record.
    /// </summary>
    private void ConfigUpdate8200ReaderCurrentCtrls()
    {
      try
      {
        _configReaderCurrentControls.Clear();
        foreach (string key in _configAllControls.Keys)
        {
          if (!key.Equals("CommNoChange"))
          {
            foreach (Control cb in _configAllControls[key])
            {
              List<Setting> stngUI = ((List<Setting>)cb.DataContext);
              List<Setting> readerStng1 = ConfigFormatReaderSetting(cb, stngUI);

              if (cb is CheckBox)
              {
                bool chkValue = IsConfigCheckBoxChecked(readerStng1, false, false);

                if (!_configReaderCurrentControls.ContainsKey(key))
                {
                  _configReaderCurrentControls.Add(key, new DefaultControls(cb, chkValue == true ? 1 : 0));
                }
                else
                {
                  _configReaderCurrentControls[key] = new DefaultControls(cb, chkValue == true ? 1 : 0);
                }

                // An option's list holds a single check box, so the loop ends here.
                break;
              }
              else if (cb is Slider)
              {
                string readerValue = CurrentDevice.RetrieveConfigStngs8200(CR82xxConfigCMDResponse, readerStng1[0].AddrNValues[0].Address);
                int readerValueDec = 0;
                if (!_configSliderDecNMultiplier[key].DecimalValue)
                {
                  int.TryParse(readerValue, out readerValueDec);
                }
                else
                {
                  // Slider values stored in hex are parsed as hex.
                  readerValueDec = int.Parse(readerValue, System.Globalization.NumberStyles.HexNumber);
                }

                readerValueDec = readerValueDec / _configSliderDecNMultiplier[key].ValueMultiplier;

                if (!_configReaderCurrentControls.ContainsKey(key))
                {
                  _configReaderCurrentControls.Add(key, new DefaultControls(cb, readerValueDec));
                }
                else
                {
                  _configReaderCurrentControls[key] = new DefaultControls(cb, readerValueDec);
                }
              }
              else if (!stngUI.Except(readerStng1, new SettingComparer()).Any())
              {
                if (cb is RadioButton)
                {
                  if (!_configReaderCurrentControls.ContainsKey(key))
                  {
                    _configReaderCurrentControls.Add(key, new DefaultControls(cb, 1));
                  }
                  else
                  {
                    _configReaderCurrentControls[key] = new DefaultControls(cb, 1);
                  }

                  break;
                }
                else if (cb is ComboBoxItem)
                {
                  if (!_configReaderCurrentControls.ContainsKey(key))
                  {
                    _configReaderCurrentControls.Add(key, new DefaultControls(cb, 1));
                  }
                  else
                  {
                    _configReaderCurrentControls[key] = new DefaultControls(cb, 1);
                  }

                  break;
                }
              }
            } // foreach (Control cb in _configAllControls[key]).
          }
        } // foreach (string key in _configAllControls.Keys).
      }
      catch (Exception ex)
      {
        dialogService.Show(ex.Message);
      }
    }

    /// <summary>
    /// Copies the control's first Setting with each value entry replaced by what the reader's
    /// reply, or the loaded file in file mode, holds for that address. bitRange values are halved,
    /// so "A" becomes "5", the inverse of the doubling when sending. For bitCommand, the
    /// commandChar entry's text is parsed as hex and becomes a value entry: nonzero gives "1" when
    /// all bits of bitValue are set, so "0C" with bitValue "04" gives "1". AdditionalValues stays
    /// empty, so SettingComparer compares address entries only.
    /// </summary>
    private List<Setting> ConfigFormatReaderSetting(Control ctrl, List<Setting> stngUI)
    {
      List<Setting> retListSettings = new List<Setting>();
      try
      {
        List<SettingAddrNValues> retListSettingAddrValue = new List<SettingAddrNValues>();
        List<SettingValue> retListSettingValues = new List<SettingValue>();

        foreach (SettingAddrNValues Addrss in stngUI[0].AddrNValues)
        {
          List<SettingValue> addrssValues = new List<SettingValue>();
          foreach (SettingValue value in Addrss.Values)
          {
            string val1 = value.Value;
            string Key = value.Name;
            if (value.Name.CompareTo(ConfigSettingsValueType.value.ToString()) == 0)
            {
              if (!IsCurrConfigFileStngs)
              {
                val1 = CurrentDevice.RetrieveConfigStngs8200(CR82xxConfigCMDResponse, Addrss.Address);
              }
              else
              {
                val1 = _fileSettings8200.ContainsKey(Addrss.Address) ? _fileSettings8200[Addrss.Address] : null;
              }
                
              if (!string.IsNullOrEmpty(val1))
              {
                if (Addrss.ValueType.CompareTo(ConfigSettingsValueType.bitRange.ToString()) == 0)
                {
                  val1 = (Convert.ToInt32(val1, 16) / 2).ToString("X");
                }
              }
            }

            if (Addrss.ValueType.CompareTo(ConfigSettingsValueType.bitCommand.ToString()) == 0)
            {
              if (value.Name.CompareTo(ConfigSettingsValueType.commandChar.ToString()) == 0)
              {
                int readvalue = int.Parse(val1, System.Globalization.NumberStyles.HexNumber);
                int bitValue = int.Parse(Addrss.Values.Find(x => x.Name == "bitValue").Value, System.Globalization.NumberStyles.HexNumber);
                if (readvalue != 0)
                {
                  val1 = ((readvalue & bitValue) == bitValue) ? "1" : "0";
                }
                Key = "value";
              }
            }
            addrssValues.Add(new SettingValue(Key, val1));
          }

          retListSettingAddrValue.Add(new SettingAddrNValues(Addrss.Address, Addrss.ValueType, addrssValues));
        }

        retListSettings.Add(new Setting(stngUI[0].OptionID, stngUI[0].ItemID, retListSettingAddrValue, retListSettingValues));
      }
      catch (Exception ex)
      {
        dialogService.Show(ex.Message);
      }

      return retListSettings;
    }

    /// <summary>
    /// Applies the reader's reply, or the loaded file in file mode, to the controls: the "No
    /// Change" button is checked and communication mode left alone, check boxes follow the source
    /// value, sliders take the value divided by the multiplier or the XML default when the source
    /// has none, a matching radio button is checked, and a matching combo box item is selected only
    /// while its ComboBox is enabled. These changes raise the usual handlers, which update the
    /// differences list.
    /// </summary>
    private void ConfigUpdateUI8200()
    {
      try
      {
        foreach (string key in _configAllControls.Keys)
        {
          if (key.Equals("CommNoChange"))
          {
            ((RadioButton)_configAllControls[key].First()).IsChecked = true;
            continue;
          }
          else if (key.Equals(ConfigExcepModes[0]))
          {
            continue;
          }

          foreach (Control cb in _configAllControls[key])
          {
            List<Setting> stngUI = ((List<Setting>)cb.DataContext);
            List<Setting> readerStng1 = ConfigFormatReaderSetting(cb, stngUI);

            if (cb is CheckBox)
            {
              bool chkValue = IsConfigCheckBoxChecked(readerStng1, false, false);
              ((CheckBox)cb).IsChecked = chkValue;

              break;
            }
            else if (cb is Slider)
            {
              string readerValue = string.Empty;
              if (!IsCurrConfigFileStngs)
              {
                readerValue = CurrentDevice.RetrieveConfigStngs8200(CR82xxConfigCMDResponse, readerStng1[0].AddrNValues[0].Address);
              }
              else
              {
                readerValue = _fileSettings8200.ContainsKey(readerStng1[0].AddrNValues[0].Address) ? _fileSettings8200[readerStng1[0].AddrNValues[0].Address] : null;
              }

              if (readerValue != null)
              {
                if (!_configSliderDecNMultiplier[key].DecimalValue)
                {
                  readerValue = (int.Parse(readerValue) / _configSliderDecNMultiplier[key].ValueMultiplier).ToString();
                }
                else
                {
                  readerValue = (int.Parse(readerValue, System.Globalization.NumberStyles.HexNumber) / _configSliderDecNMultiplier[key].ValueMultiplier).ToString();
                }
              }

              // With no source value the slider falls back to the defaultValue entry, which the
              // formatted copy keeps unchanged.
              int sliderValue = (readerValue == null ? GetConfigItemTrackValue(readerStng1, true, _configSliderDecNMultiplier[key].DecimalValue) : int.Parse(readerValue));
              ((Slider)cb).Value = sliderValue;
            }
            else if (!stngUI.Except(readerStng1, new SettingComparer()).Any())
            {
              if (cb is RadioButton)
              {
                ((RadioButton)cb).IsChecked = true;
                break;
              }
              else if (cb is ComboBoxItem)
              {
                if (((ComboBox)((ComboBoxItem)cb).Parent).IsEnabled)
                {
                  ((ComboBoxItem)cb).IsSelected = true;
                }
              }
            }
          }
        }

        if (IsCurrConfigFileStngs && _fileSettings8200.ContainsKey("CMMO_CM"))
        {
          wpfDialogService.Show(LocalResources.MainWindowRes.ConfigLoadCRBfileStngsMisMatch, Resources.WindowTitle,
            MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
        }
      }
      catch (Exception ex)
      {
        dialogService.Show(ex.Message);
      }
    }
    #endregion

    #endregion

    /// <summary>
    /// Fills the header and label arrays once from resources, then adds the three bold header rows.
    /// The arrays must be filled before the first row is added, since each add runs the
    /// CollectionChanged handler that reads ConfigPSDiffTabStrings.
    /// </summary>
    private void LoadConfigPSDefaults()
    {
      try
      {
        // add prefix, decode data and suffix to the list box.
        if (ConfigPSDefualts.Length == 0)
        {
          ConfigPSDefualts = new String[] { LocalResources.MainWindowRes.ConfigOutputTextTabPrefix, LocalResources.MainWindowRes.ConfigOutputTextTabDecodeData, LocalResources.MainWindowRes.ConfigOutputTextTabSuffix };
          ConfigPSDiffTabStrings = new String[] { LocalResources.MainWindowRes.ConfigDiffDefTabPrefix, LocalResources.MainWindowRes.ConfigDiffDefTabSuffix };
        }

        foreach (string str2 in ConfigPSDefualts)
        {
          ConfigPSListItem item = new ConfigPSListItem();
          item.PSFontWeight = "Bold";
          item.DisplayString = str2;
          ConfigPSListItems.Add(item);
        }
      }
      catch (Exception ex)
      {
        dialogService.Show(ex.Message + "LoadConfigPSDefaults");
      }
    }

    /// <summary>
    /// Builds a list item for a table entry, always showing DicKeyString. A key found in the table
    /// gets "/" plus its value when the value has no slash, so "&lt;CR&gt;" with "0D" gives "/0D";
    /// a value with a slash has each slash replaced by "/01Y/1ean/2f/" and "/04" appended, so "/u"
    /// gives "/01Y/1ean/2f/u/04". A key not in the table, looked up by reference, gets its text
    /// percent-escaped, "&amp;" giving "%26".
    /// </summary>
    private ConfigPSListItem AddConfigPSItem(PrefixSuffix prefixSuffix)
    {
      ConfigPSListItem tempItem = new ConfigPSListItem();
      try
      {
        //handling of & symbal
        if (!DicPrefixSuffix.ContainsKey(prefixSuffix))
        {
          tempItem.DisplayString = prefixSuffix.DicKeyString;
          tempItem.FormatHexValue = Uri.EscapeDataString(prefixSuffix.DicKeyString); // accept a string, and converts to its equivalent escaped representation.
        }
        else
        {
          tempItem.DisplayString = prefixSuffix.DicKeyString;
          if (!DicPrefixSuffix[prefixSuffix].Contains("/"))
          {
            tempItem.FormatHexValue = "/" + DicPrefixSuffix[prefixSuffix];
          }
          else
          {
            var newStr = DicPrefixSuffix[prefixSuffix].Replace("/", "/01Y/1ean/2f/") + "/04";
            // FormatHexValue is still null here, and null concatenates as empty text.
            tempItem.FormatHexValue = tempItem.FormatHexValue + newStr;
          }
        }
      }
      catch (Exception ex)
      {
        dialogService.Show(ex.Message);
      }

      return tempItem;

    }

    /// <summary>
    /// Adds an item to the side chosen last: removes that side's delete marker, shows the
    /// output-format tab, arms the prompt and inserts the item.
    /// </summary>
    private void UpdateOutputFormatListBox(ConfigPSListItem item)
    {
      ConfigCheckNRemoveDelResetItems(PrefixSelected); // new reset

      if (SelectedConfigTabIndex == 0)
      {
        SelectedConfigTabIndex = 1;
      }

      if (!ShowConfigChangeMsgBox)
      {
        ShowConfigChangeMsgBox = true;
      }

      ConfigAddPSToOutputLstBox(item, PrefixSelected);
    }

    /// <summary>
    /// Updates the buttons and the active side for the selected prefix/suffix row: headers cannot
    /// be moved or deleted, and markers cannot be moved. Selecting the prefix or suffix header
    /// picks that side, the decode data header keeps the current side, and an item picks its own
    /// side.
    /// </summary>
    private void ChangingSelectedItemInOutputPSTab()
    {
      ConfigPSListItem selItem = ConfigPSListItems[_ConfigPSListSelectedIndex];

      if (selItem != null)
      {
        CanMoveUpDown = ((selItem.IsResetOrDel || selItem.PSFontWeight == "Bold") == true) ? false : true;
        CanDeleteItems = (selItem.PSFontWeight == "Bold") ? false : true;

        if (selItem.DisplayString == LocalResources.MainWindowRes.ConfigOutputTextTabPrefix)
        {
          PrefixSelected = true;
        }
        else if (selItem.DisplayString == LocalResources.MainWindowRes.ConfigOutputTextTabDecodeData)
        {
          return;
        }
        else if (selItem.DisplayString == LocalResources.MainWindowRes.ConfigOutputTextTabSuffix)
        {
          PrefixSelected = false;
        }
        else
        {
          PrefixSelected = selItem.IsPrefix;
        }
      }
    }

    /// <summary>
    /// Rebuilds both summary rows from the label plus the shown texts of that side joined without
    /// separators: label L with "&lt;CR&gt;" and "!" gives "L&lt;CR&gt;!". A side with no items
    /// yields just the label, which removes its row.
    /// </summary>
    private void UpdatePSListToDifferenceTab()
    {
      string showinDiffList = ConfigPSDiffTabStrings[0];
      foreach (ConfigPSListItem item in ConfigPSListItems.Where(i => i.PSFontWeight != "Bold" && i.IsPrefix).ToList())
      {
        showinDiffList = showinDiffList + item.DisplayString;
      }

      ConfigAddToDifferencesFromDefaultTab(null, ConfigPSDiffTabStrings[0], showinDiffList);

      showinDiffList = ConfigPSDiffTabStrings[1];
      foreach (ConfigPSListItem item in ConfigPSListItems.Where(i => i.PSFontWeight != "Bold" && !i.IsPrefix).ToList())
      {
        showinDiffList = showinDiffList + item.DisplayString;
      }

      ConfigAddToDifferencesFromDefaultTab(null, ConfigPSDiffTabStrings[1], showinDiffList);
    }

   

    /// <summary>
    /// Called with device data. The buffer is handled asynchronously on the application dispatcher,
    /// and the event is set only while a configuration read is active.
    /// </summary>
    public void TerminalDataConfig(CodeDevice.DeviceDataArgs args)
    {            
      Application.Current.Dispatcher.BeginInvoke(new Action(() =>
      {

        SaveConfigurationsFromUpdateBuffer(args);
        if (CurrentDevice.GetConfigSettings)
        {
          ConfigAutoEvent.Set();
        }
      })); // Thread done.
    }

    /// <summary>
    /// During a prefix or suffix query, only replies starting with "&lt;CD&gt;" are parsed as XML,
    /// and the PX or SX field under OP is loaded as prefix or suffix items; other replies are then
    /// ignored. Outside those queries the whole reply replaces CR82xxConfigCMDResponse.
    /// </summary>
    private void SaveConfigurationsFromUpdateBuffer(CodeDevice.DeviceDataArgs args)
    {
      if (configStngQuery == ConfigReaderStngQuery.Prefix || configStngQuery == ConfigReaderStngQuery.Suffix)
      {
        if (args.buffer.StartsWith("<CD>"))
        {
          XmlDocument doc1 = new XmlDocument();
          doc1.LoadXml(args.buffer);

          string PS = string.Empty;
          PS = CodeDevice.RetrieveDeviceField8200(doc1, (configStngQuery == ConfigReaderStngQuery.Prefix) ? "PX" : "SX", "OP");
          if (!string.IsNullOrEmpty(PS))
          {
            ConfigPrefixSuffix(PS, (configStngQuery == ConfigReaderStngQuery.Prefix));
          }
        }
      }
      else
      {
        CR82xxConfigCMDResponse = args.buffer;
      }
    }

    /// <summary>
    /// Splits a stored prefix or suffix string into elements and appends each to that side: codes
    /// in the table become their entry, a single space becomes the Space entry, and anything else
    /// becomes free text. "A/20B" gives free text "A", the Space entry and free text "B".
    /// </summary>
    private void ConfigPrefixSuffix(string PS, bool isPrefix)
    {
      //Load prefix and suffix
      if (isPrefix)
      {
        configPrefixList.Clear();
      }
      else
      {
        configSuffixList.Clear();
      }

      foreach (string ps in ConfigParsePrefixSuffix(PS))
      {
        if (!string.IsNullOrEmpty(ps))
        {
          ConfigPSListItem tempItem = new ConfigPSListItem();

          if (DicPrefixSuffix.ContainsValue(ps))
          {
            tempItem = AddConfigPSItem(DicPrefixSuffix.GetKey(ps));
          }
          else if (ps.Equals(" "))
          {
            // A literal space maps to the Space entry, found by category and display text.
            tempItem = AddConfigPSItem(DicPrefixSuffix.Keys.First(k => k.PScategory == PSCategory.Symbols && k.DisplayString == "Space"));
          }
          else 
          {
            tempItem = AddConfigFreeTexField(ps);
          }

          ConfigAddPSToOutputLstBox(tempItem, isPrefix); 
        }
      }
    }

    /// <summary>
    /// Strings containing "/01Y/1ean/" are split on it and on "/04", empty pieces dropped, and each
    /// piece passes through ConvertBinaryPSToString8200 before parsing; other strings are parsed
    /// whole. "/01Y/1ean/2f/u/04" splits to "2f/u", which becomes "/u", reversing AddConfigPSItem.
    /// </summary>
    private List<string> ConfigParsePrefixSuffix(string prefixsuffix)
    {
      List<string> psList = new List<string>();

      string[] psvSplit = new string[] { };

      if (prefixsuffix.Contains("/01Y/1ean/"))
      {
        psvSplit = prefixsuffix.Split(new[] { "/01Y/1ean/", "/04" }, StringSplitOptions.RemoveEmptyEntries);
      }

      if (psvSplit.Length != 0)
      {
        foreach (string s in psvSplit)
        {
          var l_str = ConvertBinaryPSToString8200(s, true);
          foreach (string ts in ConfigParsePSEachString8200(l_str))
          {
            psList.Add(ts);
          }
        }
      }
      else
      {
        foreach (string ts in ConfigParsePSEachString8200(prefixsuffix))
        {
          psList.Add(ts);
        }
      }

      return psList;
    }

    /// <summary>
    /// Only pieces starting with "2f" change: a leading "2f/" becomes "/", then any remaining "2f"
    /// text is removed when the piece has a slash, otherwise each "2f" becomes "/". "2f/u" gives
    /// "/u".
    /// </summary>
    private string ConvertBinaryPSToString8200(string settings, bool prefixString)
    {
      if (settings.StartsWith("2f"))
      {
        if (settings.StartsWith("2f/"))
        {
          settings = settings.Replace("2f/", "/");
        }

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
    /// Scans left to right. At a slash it tries the longest table value first, 4 and then 3
    /// characters, so "/f10" is not read as "/f1" and "0"; then a slash and a digit take the two
    /// following characters as a code ("/0D" gives "0D"), or the slash and the next character
    /// ("/u"). Unmatched slash triples are gathered and percent-unescaped with "/" read as "%", so
    /// two unmatched groups /XY/ZW become one element unescaped from %XY%ZW. Other characters
    /// become one element each.
    /// </summary>
    private List<string> ConfigParsePSEachString8200(string ps)
    {
      List<string> psList = new List<string>();
      bool settingValueConcat = false;
      string settingValue = string.Empty;

      for (int addChars = 0; addChars < ps.Length; addChars++)
      {
        string tempSubStr = ps.Substring(addChars);
        var item = ps[addChars].ToString();
        if (item.StartsWith("/"))
        {
          string tempStr = string.Empty;
          if ((addChars + 4 <= ps.Length) && DicPrefixSuffix.ContainsValue(ps.Substring(addChars, 4)))
          {
            if (settingValueConcat)
            {
              psList.Add(Uri.UnescapeDataString(settingValue.Replace("/", "%")));
              settingValueConcat = false;
            }

            psList.Add(ps.Substring(addChars, 4));
            // The for loop adds one more, so each step is one less than the characters matched
            // and the scan resumes just past the matched value.
            addChars = addChars + 3;
            continue;
          }

          if ((addChars + 3 <= ps.Length) && DicPrefixSuffix.ContainsValue(ps.Substring(addChars, 3)))
          {
            if (settingValueConcat)
            {
              psList.Add(Uri.UnescapeDataString(settingValue.Replace("/", "%")));
              settingValueConcat = false;
            }
            psList.Add(ps.Substring(addChars, 3));
            addChars = addChars + 2;
            continue;
          }

          if (addChars + 2 <= ps.Length)
          {
            // If a digit and one more character follow "/", the two characters after the slash
            // are taken as a hex code without the slash, for example "/0D" gives "0D".
            if (Char.IsNumber(ps[addChars + 1]) && addChars + 3 <= ps.Length)
            {
              tempStr = ps.Substring(addChars + 1, 2);
            }
            else
            {
              tempStr = ps.Substring(addChars, 2);
            }

            if (DicPrefixSuffix.ContainsValue(tempStr))
            {
              if (settingValueConcat)
              {
                psList.Add(Uri.UnescapeDataString(settingValue.Replace("/", "%")));
                settingValueConcat = false;
              }
              psList.Add(tempStr);
              // A code taken with its slash is 2 characters, a slash and two digits are 3.
              addChars = addChars + (tempStr.StartsWith("/") ? 1 : 2);
              continue;
            }

            if (addChars + 1 <= ps.Length && DicPrefixSuffix.ContainsValue(ps.Substring(addChars, 2)))
            {
              psList.Add(ps.Substring(addChars, 2));
              addChars = addChars + 1;
              continue;
            }

            // A slash and two characters that match nothing are gathered with any unmatched
            // triples right before them.
            if (addChars + 3 <= ps.Length)
            {
              if (settingValueConcat)
              {
                settingValue += ps.Substring(addChars, 3);
              }
              else
              {
                settingValue = ps.Substring(addChars, 3);
              }

              settingValueConcat = true;
              addChars = addChars + 2;
              continue;
            }
          }

          if (addChars + 2 <= ps.Length && DicPrefixSuffix.ContainsValue(ps.Substring(addChars, 2)))
          {
            psList.Add(ps.Substring(addChars, 2));
            addChars = addChars + 1;
            continue;
          }
        }

        // A plain character ends any gathered run first, so the elements keep their order.
        if (settingValueConcat)
        {
          psList.Add(Uri.UnescapeDataString(settingValue.Replace("/", "%")));
          settingValueConcat = false;
        }

        psList.Add(item);
      }

      // A run still open at the end of the text is flushed.
      if (settingValueConcat)
      {
        psList.Add(Uri.UnescapeDataString(settingValue.Replace("/", "%")));
        settingValueConcat = false;
      }

      return psList;
    }

    /// <summary>
    /// Free text is percent-escaped with "%" replaced by "/", the same form
    /// ConfigParsePSEachString8200 reads back, so "A&amp;B" gives "A/26B". Also shows the
    /// output-format tab and arms the prompt.
    /// </summary>
    private ConfigPSListItem AddConfigFreeTexField(string text)
    {
      if (SelectedConfigTabIndex == 0)
      {
        SelectedConfigTabIndex = 1;
      }

      if (!ShowConfigChangeMsgBox)
      {
        ShowConfigChangeMsgBox = true;
      }

      return new ConfigPSListItem() { DisplayString = text, FormatHexValue = (Uri.EscapeDataString(text).Replace("%","/")) };
    }

    /// <summary>
    /// The differences tab bases the delete buttons on its own list and selection; the
    /// output-format tab counts only non-header rows and refuses a header selection.
    /// </summary>
    private void UpdateDeleteButtonStatus()
    {
      if (SelectedConfigTab == ConfigTabItems.configDifferenceFrmDefault)
      {
        CanDeleteItems = (ConfigListSelectedIndex >= 0);
        CanDeleteAllItems = (ConfigListItems.Count > 0);
      }
      else
      {
        CanDeleteAllItems = (ConfigPSListItems.Where(i => i.PSFontWeight != "Bold").ToList().Count() > 0);
        CanDeleteItems = (ConfigPSListSelectedIndex >= 0) ? (ConfigPSListItems[ConfigPSListSelectedIndex].PSFontWeight != "Bold") : false;
      }
    }

    /// <summary>
    /// One selectable item's parsed XML: option and item IDs, one address entry per register or
    /// command, and language names in AdditionalValues. Instances serve as control DataContexts.
    /// </summary>
    class Setting
    {
      public string OptionID;
      public string ItemID;
      public List<SettingAddrNValues> AddrNValues;
      public List<SettingValue> AdditionalValues;

      public Setting(string optionID, string itemID, List<SettingAddrNValues> addrNValues, List<SettingValue> additionalValues)
      {
        this.OptionID = optionID;
        this.ItemID = itemID;
        this.AddrNValues = addrNValues;
        this.AdditionalValues = additionalValues;
      }
    }

    /// <summary>
    /// An address with its value type (such as value, mnemonic, bitCommand or bitRange) and its
    /// named values. Clone builds a new value list from each value's Clone.
    /// </summary>
    class SettingAddrNValues: ICloneable
    {
      public string Address;
      public string ValueType;
      public List<SettingValue> Values;

      public SettingAddrNValues(string address, string valueType, List<SettingValue> values)
      {
        this.Address = address;
        this.ValueType = valueType;
        this.Values = values;
      }

      public object Clone()
      {
        return new SettingAddrNValues(this.Address, this.ValueType, this.Values.Select(x => x.Clone() as SettingValue).Cast<SettingValue>().ToList()); 
      }
    }

    /// <summary>
    /// The item ID chosen for an option and its address entries; ControlID is what dependency names
    /// refer to, and Stngs is what gets sent or saved.
    /// </summary>
    class CurrentControlSetting
    {
      public string ControlID;
      public List<SettingAddrNValues> Stngs;

      public CurrentControlSetting(string controlID, List<SettingAddrNValues> stngs)
      {
        this.ControlID = controlID;
        this.Stngs = stngs;
      }
    }

    /// <summary>
    /// One dependency rule: the control it governs, the required register values per dependency
    /// name, the rule type, whether failing hides rather than disables, and the group box hidden
    /// with it.
    /// </summary>
    class DependencyItems
    {
      public object DependentItem;
      public Dictionary<string, List<DependencySubSetting>> NameAndDependencies;
      public ConfigDependencyType DependentType;
      public bool Hidden;
      public Control GroupBox;

      public DependencyItems(object dependentItem, Dictionary<string, List<DependencySubSetting>> nameAndDependencies, ConfigDependencyType dependentType, bool hidden, Control groupBox)
      {
        this.DependentItem = dependentItem;
        this.NameAndDependencies = nameAndDependencies;
        this.DependentType = dependentType;
        this.Hidden = hidden;
        this.GroupBox = groupBox;
      }
    }

    /// <summary>
    /// Required values at one address for one dependency name.
    /// </summary>
    class DependencySubSetting
    {
      public string Address;
      public List<SettingValue> DependentValue;

      public DependencySubSetting(string address, List<SettingValue> dependentValue)
      {
        this.Address = address;
        this.DependentValue = dependentValue;
      }
    }

    /// <summary>
    /// A control with an int whose meaning depends on the dictionary holding it: a selected flag
    /// for choices, or a slider value.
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
    /// DecimalValue true means stored values are read as hex; ValueMultiplier scales between the
    /// slider position and the stored value.
    /// </summary>
    class SliderControl
    {
      public bool DecimalValue;
      public int ValueMultiplier;

      public SliderControl(bool decimalValue, int valueMultiplier)
      {
        this.DecimalValue = decimalValue;
        this.ValueMultiplier = valueMultiplier;
      }
    }

    class SettingComparer : IEqualityComparer<Setting>
    {
      // Settings are equal if their addresses and values match.
      public bool Equals(Setting x, Setting y)
      {

        //Check whether the compared objects reference the same data.
        if (Object.ReferenceEquals(x, y)) return true;

        //Check whether any of the compared objects is null.
        if (Object.ReferenceEquals(x, null) || Object.ReferenceEquals(y, null))
          return false;

        //Check whether the address match and values are same or additional values are the same.
        if (!x.AddrNValues.Except(y.AddrNValues, new AddressValueComparer()).Any())
        {
          // Additional values are compared only when both sides have some; if either is empty, the
          // address entries alone decide.
          if ((x.AdditionalValues != null && x.AdditionalValues.Count > 0) && (y.AdditionalValues != null && y.AdditionalValues.Count > 0))
          {
            if (!x.AdditionalValues.Except(y.AdditionalValues, new SettingValueComparer()).Any())
            {
              return true;
            }
          }
          else
          {
            return true;
          }
        }

        return false;
      }

      //If Equals() returns true for a pair of objects 
      //then GetHashCode() must return the same value for these objects.
      public int GetHashCode(Setting setting)
      {
        //Check whether the object is null
        if (Object.ReferenceEquals(setting, null))
        {
          return 0;
        }

        // XOR of the address hashes, independent of entry order, so Settings with the same
        // addresses hash alike.
        int hashProductName = 0;

        foreach (SettingAddrNValues addr in setting.AddrNValues)
        {
          hashProductName ^= addr.Address == null ? 0 : addr.Address.GetHashCode();
        }


        return hashProductName;
      }
    }

    class SettingValueComparer : IEqualityComparer<SettingValue>
    {
      // Setting values are equal if their names and values are equal.
      public bool Equals(SettingValue x, SettingValue y)
      {

        //Check whether the compared objects reference the same data.
        if (Object.ReferenceEquals(x, y)) return true;

        //Check whether any of the compared objects is null.
        if (Object.ReferenceEquals(x, null) || Object.ReferenceEquals(y, null))
          return false;

        //Check whether the names and values are equal.
        return x.Name == y.Name && x.Value == y.Value;
      }

      //If Equals() returns true for a pair of objects 
      //then GetHashCode() must return the same value for these objects.
      public int GetHashCode(SettingValue stngVal)
      {
        //Check whether the object is null
        if (Object.ReferenceEquals(stngVal, null)) return 0;

        //Get hash code for the Value field if it is not null.
        int hashProductAddress = stngVal.Value == null ? 0 : stngVal.Value.GetHashCode();

        //Get hash code for the Name field.
        int hashProductName = stngVal.Name.GetHashCode();

        //Calculate the hash code for the setting value.
        return hashProductAddress ^ hashProductName;
      }
    }

    /// <summary>
    /// Compares by value only, ignoring names.
    /// </summary>
    class SettingMultiValueORComparer : IEqualityComparer<SettingValue>
    {
      // Setting values are equal if their values are equal.
      public bool Equals(SettingValue x, SettingValue y)
      {

        //Check whether the compared objects reference the same data.
        if (Object.ReferenceEquals(x, y)) return true;

        //Check whether any of the compared objects is null.
        if (Object.ReferenceEquals(x, null) || Object.ReferenceEquals(y, null))
          return false;

        //Check whether the values are equal.
        return x.Value == y.Value;
      }

      //If Equals() returns true for a pair of objects 
      //then GetHashCode() must return the same value for these objects.
      public int GetHashCode(SettingValue stngVal)
      {
        //Check whether the object is null
        if (Object.ReferenceEquals(stngVal, null)) return 0;

        // Every non-null value hashes to 1, so Except compares each pair through Equals.
        return 1;
      }
    }

    /// <summary>
    /// Equal when every value of x has a match by name and value in y. For address "2d", in any
    /// case, a second test applies: each side contributes its matchValue entries when it has more
    /// than one value, or its value entries otherwise, and the pair is equal when every value from
    /// y occurs among those from x, names ignored.
    /// </summary>
    class AddressValueComparer : IEqualityComparer<SettingAddrNValues>
    {
      private enum CompareReturnType { RETURNFALSE, RETURNTRUE, NOMATCHFOUND };

      // Address entries are equal if their values are equal.
      public bool Equals(SettingAddrNValues x, SettingAddrNValues y)
      {

        //Check whether the compared objects reference the same data.
        if (Object.ReferenceEquals(x, y)) return true;

        //Check whether any of the compared objects is null.
        if (Object.ReferenceEquals(x, null) || Object.ReferenceEquals(y, null))
          return false;

        //Check whether the values are equal.
        if (!x.Values.Except(y.Values, new SettingValueComparer()).Any())
        {
          return true;
        }
        else
        {
          if (string.Compare(x.Address, "2d", true) == 0)
          {
            List<SettingValue> xMatchSettingValue = new List<SettingValue>();
            List<SettingValue> yMatchSettingValue = new List<SettingValue>();
            if (x.Values.Count > 1)
            {
              xMatchSettingValue = x.Values.Where((SettingValue value) => { return value.Name == "matchValue"; }).ToList();
            }
            else
            {
              xMatchSettingValue = x.Values.Where((SettingValue value) => { return value.Name == "value"; }).ToList();
            }

            if (y.Values.Count > 1)
            {
              yMatchSettingValue = y.Values.Where((SettingValue value) => { return value.Name == "matchValue"; }).ToList();
            }
            else
            {
              yMatchSettingValue = y.Values.Where((SettingValue value) => { return value.Name == "value"; }).ToList();
            }

            if ((xMatchSettingValue.Count > 0) && (yMatchSettingValue.Count > 0))
            {
              if (!yMatchSettingValue.Except(xMatchSettingValue, new SettingMultiValueORComparer()).Any())
              {
                return true;
              }
            }
          }
        }

        return false;
      }

      //If Equals() returns true for a pair of objects 
      //then GetHashCode() must return the same value for these objects.
      public int GetHashCode(SettingAddrNValues stngVal)
      {
        //Check whether the object is null
        if (Object.ReferenceEquals(stngVal, null)) return 0;

        // Hashing by address only means that during Except, entries with different addresses are
        // never compared by Equals.
        return (stngVal.Address == null) ? 0 : stngVal.Address.GetHashCode();
      }
    }
  }
}
