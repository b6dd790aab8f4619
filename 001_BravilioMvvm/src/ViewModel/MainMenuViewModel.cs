namespace Bravilio.Mvvm.ViewModel
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using Bravilio.Mvvm.Domain;
    using Bravilio.Mvvm.VMDomain;

    /// <summary>
    /// The main window's menu: the options, the COM ports with the VCOM modem entry, clearing the
    /// histories and the shut down.
    /// </summary>
    public class MainMenuViewModel : ViewModelBase<MainMenuViewModel>
    {
        /// <summary>
        /// Raised by the main window on every menu click.
        /// </summary>
        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent(
            "Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MainMenuViewModel));

        private static readonly object ComPortsLock = new object();
        private static CodeDeviceViewModel owner;
        private readonly IDLGService dlgService;
        private bool enableVcomModemMenu = true;

        public MainMenuViewModel(CodeDeviceViewModel codeDeviceViewModel, IDLGService dlgService)
        {
            owner = codeDeviceViewModel;
            this.dlgService = dlgService;
            OptionsAutomaticallySearchForFirmware = new RelayCommand<bool>(isChecked => owner.MainMenuItemCommand.Execute(
                isChecked ? "AutomaticallySearchForFirmwareChecked" : "AutomaticallySearchForFirmwareUnchecked"));
            OptionsBGDownloadCTFW = new RelayCommand<bool>(isChecked => owner.MainMenuItemCommand.Execute(
                isChecked ? "BackgroundDownloadCurrentFirmwareChecked" : "BackgroundDownloadCurrentFirmwareUnchecked"));
            this.ClearMFUCommand = new RelayCommand<string>(param => this.ClearHistory());

            // The ports are announced from the pool thread that rebuilds the reader list.
            BindingOperations.EnableCollectionSynchronization(this.ComPorts, ComPortsLock);
            codeDeviceViewModel.OnCOMHardwareNotifyEvent += this.OnComHardwareNotify;
            codeDeviceViewModel.DeviceSelectionPropertyChanged += (sender, e) => this.OnPropertyChanged("VcomModemMenuHeader");
        }

        /// <summary>
        /// Gets the command of the option that searches for new firmware; its parameter is the
        /// option's checked state.
        /// </summary>
        public static ICommand OptionsAutomaticallySearchForFirmware { get; private set; }

        /// <summary>
        /// Gets the command of the option that downloads the current firmware in the background; its
        /// parameter is the option's checked state.
        /// </summary>
        public static ICommand OptionsBGDownloadCTFW { get; private set; }

        /// <summary>
        /// Gets the command that clears the histories the user checks.
        /// </summary>
        public ICommand ClearMFUCommand { get; }

        /// <summary>
        /// Gets the COM ports the reader list announced and that are still there, as menu headers.
        /// </summary>
        public ObservableCollection<string> ComPorts { get; } = new ObservableCollection<string>();

        /// <summary>
        /// Gets the header of the entry that switches the selected reader to a VCOM modem.
        /// </summary>
        public string VcomModemMenuHeader => "VCOM " + CodeDeviceViewModel.DownloadViewModel?.CurrentDevice?.ModelName;

        /// <summary>
        /// Gets or sets a value indicating whether the VCOM modem entry can be clicked.
        /// </summary>
        public bool EnableVcomModemMenu
        {
            get
            {
                return this.enableVcomModemMenu;
            }

            set
            {
                this.enableVcomModemMenu = value;
                this.OnPropertyChanged("EnableVcomModemMenu");
            }
        }

        /// <summary>
        /// Runs the main menu command of a clicked menu entry: the entry's Tag names the command,
        /// with "Checked" or "Unchecked" after it for a checkable entry.
        /// </summary>
        public void ExecuteChangedHandler(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem && menuItem.Tag is string commandName)
            {
                if (menuItem.IsCheckable)
                {
                    commandName += menuItem.IsChecked ? "Checked" : "Unchecked";
                }

                owner.MainMenuItemCommand.Execute(commandName);
            }
        }

        /// <summary>
        /// Fills the main window's context menu, whose data context is the clicked entry, with that
        /// entry's choices, so they can be reached again by a right click.
        /// </summary>
        public void HandleAddingDataContextMenuItems(object sender, ref RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem && Window.GetWindow(menuItem)?.ContextMenu is ContextMenu contextMenu)
            {
                contextMenu.ItemsSource = menuItem.Items.OfType<MenuItem>().Select(item => item.Header).ToList();
            }
        }

        /// <summary>
        /// Shows the file browser only for the model with a file system among those that ask.
        /// </summary>
        public void CheckContextViewAvailability(string modelName)
        {
            owner.FileBrowserTabVisibility = modelName == "CR2700" ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Deletes the temporary image files when asked to; true when the folder was emptied of them.
        /// </summary>
        public bool CanExecute(bool deleteTemporaryImages)
        {
            if (!deleteTemporaryImages || !Directory.Exists(ImageFormatFile.pathFolderApplicationData))
            {
                return false;
            }

            foreach (string file in Directory.GetFiles(ImageFormatFile.pathFolderApplicationData))
            {
                string extension = Path.GetExtension(file).ToLowerInvariant();
                if (extension == ".bmp" || extension == ".pgm" || extension == ".jpg")
                {
                    File.Delete(file);
                }
            }

            return true;
        }

        /// <summary>
        /// A port is announced when it comes and, for a VCOM port, again when it goes.
        /// </summary>
        private Task OnComHardwareNotify(object sender, CodeDeviceViewModel.COMHWEvntArgs e)
        {
            lock (ComPortsLock)
            {
                if (!this.ComPorts.Remove(e.Header))
                {
                    this.ComPorts.Add(e.Header);
                }
            }

            return Task.CompletedTask;
        }

        private void ClearHistory()
        {
            var dialogViewModel = new ClearHistoryDialogViewModel(CodeDeviceViewModel.ToolMenuViewModel._mruTerminalCommand);
            if (this.dlgService.ShowDialog(dialogViewModel, DialogID.None) == true)
            {
                dialogViewModel.ClearCheckedHistories();
            }
        }
    }
}
