/*
 * Keeps a most-recently-used list of strings for one history kind, stored as values of a registry
 * key under the current user. The constructor picks the subkey and display name from the MRUType;
 * Items loads the list from the registry on first access, and Insert, Remove and Clear change the
 * list and rewrite the whole key through Save. IsChecked raises PropertyChanged for binding, while
 * the loaded flag is static and so shared by every instance.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Microsoft.Win32;
using LocalResources = ResourceLibrary.LocalResources;
using ResourceLibrary.Brand.Properties;

namespace Bravilio.Mvvm.Domain;

public class MostRecentlyUsed : INotifyPropertyChanged
{
    /// <summary>
    /// Insert trims to MaxItems - 1, so the list holds at most 49 entries.
    /// </summary>
    private const int MaxItems = 50;
    private readonly string SettingSubKey;
    private bool _IsChecked;
    private ObservableCollection<string> _items;
    /// <summary>
    /// Static: set true by Load on any instance and reported by HasLoaded for all of them.
    /// </summary>
    private static bool loaded;

    public event PropertyChangedEventHandler PropertyChanged;

    public string Name { get; set; }

    public bool IsChecked
    {
        get => _IsChecked;
        set
        {
            if (value != _IsChecked)
            {
                _IsChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }
    }

    protected void OnPropertyChanged(string name)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    public MostRecentlyUsed(MRUType mruType)
    {
        switch (mruType)
        {
            case MRUType.MRUDownloadFiles:
                SettingSubKey = "MRU_DownloadFiles";
                Name = LocalResources.ClearHistoryDialogRes.ClearFileDownloadHistChk;
                break;
            case MRUType.MRUTerminalCommands:
                SettingSubKey = "MRU_TerminalCommands";
                Name = LocalResources.ClearHistoryDialogRes.ClearTerminalCmdHistChk;
                break;
            case MRUType.MRUBarcodeFiles:
                SettingSubKey = "MRU_BarcodeFiles";
                Name = LocalResources.ClearHistoryDialogRes.ClearBarcodeFilesHistChk;
                break;
            case MRUType.MRUBarcodeStatements:
                SettingSubKey = "MRU_BarcodeStatements";
                Name = LocalResources.ClearHistoryDialogRes.ClearBarcodeStatementHistChk;
                break;
            case MRUType.MRUBarcodeOverrideCaption:
                SettingSubKey = "MRU_BarcodeOverrideCaption";
                Name = LocalResources.ClearHistoryDialogRes.ClearBarcodeCaptionHistChk;
                break;
            case MRUType.MRUBarcodeFolder:
                SettingSubKey = "MRU_BarcodeFolder";
                Name = LocalResources.ClearHistoryDialogRes.ClearBarcodeFilesHistChk;
                break;
            default:
                // Any other type uses the subkey "MRU" and an empty name.
                SettingSubKey = "MRU";
                Name = "";
                break;
        }
    }

    /// <summary>
    /// Frequently Used Items
    /// </summary>
    internal ObservableCollection<string> Items
    {
        get
        {
            // The load happens once; afterwards the cached list is returned even if the registry
            // changes.
            if (_items == null)
                Load();
            return _items;
        }
    }


    internal void Load()
    {
        loaded = true;
        _items = new ObservableCollection<string>();
        // OpenSubKey returns null when the key is absent, leaving an empty list; otherwise entries
        // follow the order GetValueNames returns.
        var software = Registry.CurrentUser.OpenSubKey(Resources.BaseRegistryPath + "\\" + SettingSubKey);
        if (software != null)
        {
            var valueNames = software.GetValueNames();
            foreach (var s in valueNames)
            {
                _items.Add(software.GetValue(s).ToString());
            }

            software.Close();
        }
    }

    private void Save()
    {
        var software = Registry.CurrentUser;
        var key = software.OpenSubKey(Resources.BaseRegistryPath + "\\" + SettingSubKey);
        if (key != null)
        {
            key.Close();
            // Deleting and recreating the key removes values left from a longer earlier list;
            // values are then written as "0", "1", ... in list order, with nulls skipped and not
            // numbered.
            software.DeleteSubKeyTree(Resources.BaseRegistryPath + "\\" + SettingSubKey);
        }

        key = software.CreateSubKey(Resources.BaseRegistryPath + "\\" + SettingSubKey);
        var acount = 0;
        foreach (var s in _items)
        {
            if (s != null)
            {
                key.SetValue(acount.ToString(), s);
                acount++;
            }
        }

        key.Close();
    }

    /// <summary>
    /// Clear items
    /// </summary>
    public void Clear()
    {
        // If the list was never loaded, an empty list is set and saved over the registry entries.
        if (_items == null)
        {
            _items = new ObservableCollection<string>();
            Save();
            return;
        }

        _items.Clear();
        Save();
    }

    /// <summary>
    /// Remove item
    /// </summary>
    public void Remove(string item)
    {
        // Without a loaded list only an empty list is created; nothing is removed and the registry
        // is not rewritten.
        if (_items == null)
        {
            _items = new ObservableCollection<string>();
            return;
        }

        // Only the first matching entry is removed, and Save runs even when nothing matched.
        _items.Remove(item);
        Save();
    }

    /// <summary>
    /// Insert Item
    /// </summary>
    internal void Insert(string item)
    {
        // Assumes the list was created through Items or Load, else _items is null and this throws.
        // An existing entry moves to the front instead of being duplicated.
        if (_items.Contains(item))
        {
            _items.Remove(item);
            _items.Insert(0, item);
        }
        else
        {
            _items.Insert(0, item);
        }

        // Example: with 49 entries, inserting a new one gives 50 and the last entry is dropped,
        // back to 49.
        while (_items.Count > MaxItems - 1)
            _items.RemoveAt(_items.Count - 1);
        Save();
    }

    internal bool HasLoaded()
    {
        return loaded;
    }

    /// <summary>
    /// Sets the static flag shared by every instance.
    /// </summary>
    internal void SetLoaded(bool loading)
    {
        loaded = loading;
    }
}
