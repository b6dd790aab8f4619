/*
 * Keeps a WPF view model of connected readers in step with the hardware string from a
 * HardwareDetector, and drives which child view, tab icons and tab visibilities the main window
 * shows. Each hardware notification waits briefly and is then parsed as XML on a pool thread under
 * ItemsLock. Unseen device nodes become CodeDevice objects that are listed, cached by their XML in
 * _connectedReader and subscribed; vanished nodes are dropped. Every list change reselects the
 * last reader through the CurrentDevice setter, which updates icons and menus and raises
 * DeviceSelectionPropertyChanged. Toolbar commands, device status and data events all read and
 * write _currentAction, which routes incoming data and from which InterfaceAction recomputes the
 * shared _interfaceActions flags.
 */
namespace Bravilio.Mvvm.ViewModel
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Threading;
    using AnalyticsHelper;
    using Bravilio.Mvvm.Domain;
    using Bravilio.Mvvm.Services;
    using Bravilio.Mvvm.VMDomain;
    using ResourceLibrary;
    using ResourceLibrary.LocalResources;

    /// <summary>
    /// CodeDeviceViewModel is view model for CodeDevice, which is the core class
    /// for managing communication to all connect Code Readers (CRx) units.
    /// </summary>
    public class CodeDeviceViewModel : ViewModelBase<CodeDeviceViewModel>
    {
        /// <summary>
        /// Callback delegate for hardware change notifications.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        public delegate Task COMHardwareNotify(object sender, COMHWEvntArgs e);

        /// <summary>
        /// Callback delegate for colleague notifications.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event argument.</param>
        public delegate void ColleaguesEventHandler(object sender, ColleagueDataArgs e);

        /// <summary>
        /// The enumerated states for the CodeDevice view model
        /// </summary>
        public enum CurrentAction
        {
            /// <summary>
            /// Enum for States
            /// </summary>
            Download,

            /// <summary>
            /// Enum for States
            /// </summary>
            DataParse,

            /// <summary>
            /// Enum for States
            /// </summary>
            SimpleParse,

            /// <summary>
            /// Enum for States
            /// </summary>
            UploadImage,

            /// <summary>
            /// Enum for States
            /// </summary>
            FileUpload,

            /// <summary>
            /// Enum for States
            /// </summary>
            DeviceManager,

            /// <summary>
            /// Enum for States
            /// </summary>
            Output,

            /// <summary>
            /// Enum for States
            /// </summary>
            Encrypt,

            /// <summary>
            /// Enum for States
            /// </summary>
            Terminal,

            /// <summary>
            /// Enum for toggle button flow
            /// </summary>
            LockBtnStatus,

            /// <summary>
            /// Enum for ImageEditing state
            /// </summary>
            ImageEditing,
            /// <summary>
            /// Set by the TestImage toolbar action and by CheckWhichVisibilityIsEnabled. In
            /// GetInterfaceActionsSetCurrent this action leaves only IsEditingImage set among the
            /// activity flags. DataEventNotify has no branch for it, so device data that arrives in
            /// this state is not routed anywhere.
            /// </summary>
            ImageViewing
        }

        /// <summary>
        /// Gets or sets the last valid name of the device.
        /// </summary>
        /// <value>The last name of the valid device.</value>
        public static string LastValidDeviceName = string.Empty;
        

        /// <summary>
        /// Starts true. The FirmwareFileNameChecked and FirmwareFileNameUnchecked main menu strings
        /// change it through ValidateFirmwareFileName, which raises the change notification that
        /// this plain auto-property does not raise.
        /// </summary>
        public bool FirmwareFileNameCheck { get; set; } = true;

        /// <summary>
        /// Starts true. AutomaticSearchForFirmware changes it from the menu. Asking to check it
        /// while it is already true clears it instead and runs the multi firmware upgrade command
        /// when one is assigned.
        /// </summary>
        public bool AutomaticallySearchForFirmware { get; set; } = true;

        /// <summary>
        /// Starts true. DoBackgroundDownloadCurrentFirmware writes it from the
        /// BackgroundDownloadCurrentFirmwareChecked and Unchecked menu strings and raises the
        /// notification that the auto-property lacks.
        /// </summary>
        public bool BackgroundDownloadCurrentFirmware { get; set; } = true;
       

        /// <summary>
        /// Notification mechanism to use when there is a hardware change.
        /// </summary>
        private ColleagueDataArgs notifyColleagues;

        /// <summary>
        /// Static, so every instance shares this one event. It is created unsignaled, so the first
        /// WaitOne on it blocks until some caller sets it, and each Set releases a single waiter
        /// before the event resets.
        /// </summary>
        public static AutoResetEvent autoEvent = new AutoResetEvent(false);

        /// <summary>
        /// The NotifyColleagues setter invokes this without a null check. At least one handler must
        /// therefore be attached before a new ColleagueDataArgs is assigned there, or the
        /// assignment throws NullReferenceException.
        /// </summary>
        public event ColleaguesEventHandler OnColleagueEvent;

        /// <summary>
        /// The constructor attaches DeviceSelectionChanged. The CurrentDevice setter,
        /// CheckForNoConnectedReaders and UpdateHardwareList raise this event with the current
        /// reader as sender, which can be null, and with PropertyChangedEventArgs whose property
        /// name is null.
        /// </summary>
        public event PropertyChangedEventHandler DeviceSelectionPropertyChanged;

        /// <summary>
        /// Raised from UpdateHardwareList with a COMHWEvntArgs whose Tag is the reader and whose
        /// Header is its raw name, with " (VCOM)" appended when the device info mentions Vcom_Port.
        /// It reports both newly seen serial-port readers and removed VCOM readers.
        /// </summary>
        public event COMHardwareNotify OnCOMHardwareNotifyEvent;

        /// <summary>
        /// CDVM_OnDeviceNameChange forwards this for every non-keyboard reader hooked up in
        /// UpdateHardwareList. Handlers return a Task, but every raise in this class uses ?.Invoke
        /// and discards that Task, so handlers are not awaited and their exceptions are not
        /// observed here.
        /// </summary>
        public event DeviceNameChange OnDeviceNameChange;

        /// <summary>
        /// CDVM_OnUploadImageCompleted raises this on the application dispatcher thread and passes
        /// the native image pointer, its byte length and the image type through unchanged.
        /// </summary>
        public event CodeDevice.UploadImageCompletedDelegate OnUploadImageCompleted;

        /// <summary>
        /// CDVM_OnImgUploadProgress raises this on the application dispatcher thread, with the
        /// reporting reader as sender.
        /// </summary>
        public event CodeDevice.UploadImgProgress OnUploadImgProgress;

        /// <summary>
        /// A public delegate field rather than an event, so outside code can assign or replace it
        /// wholesale. CDVM_OnImageUploadProgress calls it with the progress value through
        /// Dispatcher.CurrentDispatcher.
        /// </summary>
        public CodeDevice.TerminalOnProgress OnUploadImageProgress;

        /// <summary>
        /// Set from the constructor argument. It is handed to most child view models and to the
        /// device factory, and it shows the exit warning in CheckForUpdatingDevices and the
        /// closed-device message in DataEventNotify.
        /// </summary>
        public IDLGService DLGService;

        /// <summary>
        /// Gets or sets the current view model.
        /// </summary>
        /// <value>The current view model.</value>
        public object CurrentViewModel
        {
            get
            {
                return this.currentViewModel;
            }
            set
            {
                // Holds one of the static child view models, or the image upload view for the
                // ImageUpload toolbar action. Many decisions in this class compare this value by
                // reference with downloadViewModel, advancedViewModel, explorerViewModel or
                // imageVM.
                this.currentViewModel = value;
                this.OnPropertyChanged("CurrentViewModel");
            }
        }

        /// <summary>
        /// Gets the view model for downloads.
        /// </summary>
        /// <value>
        /// The download view model.
        /// </value>
        public static DownloadViewModel DownloadViewModel
        {
            // These static getters return the fields the constructor fills. They therefore read
            // whatever the most recently constructed CodeDeviceViewModel created, and they are
            // null before the first construction.
            get { return downloadViewModel; }
        }

        /// <summary>
        /// Gets the view model for image uploading.
        /// </summary>
        /// <value>
        /// The image uploading view model.
        /// </value>
        public static ImageUploadingViewModel ImageUploadingViewModel
        {
            get { return imageViewModel; }
        }

        /// <summary>
        /// Gets the view model for the main menu.
        /// </summary>
        /// <value>
        /// The main menu view model.
        /// </value>
        public static MainMenuViewModel MainMenuViewModel
        {
            get { return mainMenuViewModel; }
        }
        /// <summary>
        /// Gets the view model for the tool menu.
        /// </summary>
        /// <value>
        /// The tool menu view model.
        /// </value>
        public static ToolMenuViewModel ToolMenuViewModel
        {
            get { return toolMenuViewModel; }
        }

        /// <summary>
        /// Gets the AdvancedViewModel.
        /// </summary>
        /// <value>
        /// The advanced view model.
        /// </value>
        public static AdvancedViewModel AdvancedViewModel
        {
            get { return advancedViewModel; }
        }

        /// <summary>
        /// Gets the view model for the file browser.
        /// </summary>
        /// <value>
        /// The file browser view model.
        /// </value>
        public static FileBrowserTabViewModel ExplorerViewModel
        {
            get { return explorerViewModel; }
        }



        /// <summary>
        /// Gets or sets the command to handle switching modes such as KEYBOARD or VENDOR.
        /// </summary>
        public ICommand SwitchModeCommand { get; private set; }

        /// <summary>
        /// Gets or sets the command to handle advanced image actions.
        /// </summary>
        public ICommand AdvancedImageCommand { get; private set; }

        /// <summary>
        /// Gets or sets the command to handle selected main menu items.
        /// </summary>
        public ICommand MainMenuItemCommand { get; private set; }

        /// <summary>
        /// Gets or sets the command to handle toolbar buttons.
        /// </summary>
        public ICommand ToolBarButtonCommand { get; private set; }

        /// <summary>
        /// Gets or sets the command to lock or unlock a device.
        /// </summary>
        public ICommand LockOrUnlockCommand { get; private set; }

        /// <summary>
        /// Gets or sets the command to generate a quick connect code.
        /// </summary>
        public ICommand GenerateQuickConnectCode { get; private set; }
        
        /// <summary>
        /// The UI Culture of the current environment.
        /// </summary>
        public string UiCulture = "en-US";

        /// <summary>
        /// The one flag set shared by every path in this instance. The InterfaceAction getter
        /// recomputes and returns this same object, so flags set on its result, as the toolbar
        /// handler does, are written here. Creating it also resets the static single/multi reader
        /// flags to single.
        /// </summary>
        public InterfaceActions _interfaceActions = new InterfaceActions();

        /// <summary>
        /// Starts with the single-reader menu item checked. The two-argument constructor chains to
        /// this one first, so these values are in place before anything else runs.
        /// </summary>
        public CodeDeviceViewModel()
        {
            this.SingleActiveMenuChecked = true;
            this.MultipleActiveMenuChecked = false;
        }

        public CodeDeviceViewModel(IDialogService dialogService, IDLGService dLGService) : this()
        {
            // Kept only when the service is a WpfDialogService. For any other implementation the
            // field is null, and the many dialogService?.Show error paths then show nothing.
            this.dialogService = dialogService as WpfDialogService;
            this.DLGService = dLGService;
            // The parameter, not the cast field, receives the link to the dialog service, so this
            // call works for any IDialogService implementation.
            dialogService.AssignDLGService(this.DLGService);
            this.CanCheckForSoftwareUpdate = true;
            // This runs before the child view models are created, so it reads the static
            // downloadViewModel left by an earlier construction. On the first construction that
            // field is null and the flag is false.
            this.CanCheckForFirmwareUpgrade = (downloadViewModel != null) && !string.IsNullOrEmpty(downloadViewModel.FD_DownloadFileName);
            this.DeviceSelectionPropertyChanged += this.DeviceSelectionChanged;
            // This handler re-raises changes that carry MainMenuViewModel as sender on this view
            // model, and it ends an image upload when a device reports Ready.
            this.PropertyChanged += this.CodeDeviceViewModel_PropertyChanged;
            // Keeps the two-letter language part, so the default "en-US" becomes "en".
            this.UiCulture = this.UiCulture.Substring(0, 2);

            // Each child view model gets this instance as its owner. All are stored in static
            // fields, so constructing another CodeDeviceViewModel replaces them for every reader
            // of the static properties.
            toolMenuViewModel = new ToolMenuViewModel(this, DLGService);
            downloadViewModel = new DownloadViewModel(this, DLGService);
            imageViewModel = new ImageUploadingViewModel(this, DLGService);
            advancedViewModel = new AdvancedViewModel(this, dialogService as WpfDialogService);
            explorerViewModel = new FileBrowserTabViewModel(this, DLGService, dialogService.Owner);
            // The image viewer and the advanced view take the WpfDialogService cast, which may be
            // null. The other child view models take the DLG service.
            imageVM = new ImageViewModel(this, dialogService as WpfDialogService);
            imageUploadViewModel = new ImageUploadViewModel(this);
            mainMenuViewModel = new MainMenuViewModel(this, DLGService);

            // CurrentDevice is still null in a new instance, so the singleton, which the image
            // upload view models create, becomes the default instance.
            defaultInstance = this.CurrentDevice;
            if (this.CurrentDevice == null)
            {
                defaultInstance = CurrentDeviceSingleton.Single;
            }

            // Created before CollectionChanged and the detector are wired, so no selection logic
            // runs while the list is set up.
            this.CodeDeviceCommInterfaceList = new ObservableCollection<ICodeDeviceComm>();

            // Lets WPF bindings read this collection while UpdateHardwareList changes it on a pool
            // thread. That works because UpdateHardwareList makes its changes inside lock
            // (ItemsLock), the same object registered here.
            BindingOperations.EnableCollectionSynchronization(this.CodeDeviceCommInterfaceList, ItemsLock);
            // Every add, remove or clear selects the last listed reader through
            // CodeDeviceCommInterfaceList_CollectionChanged, which assigns CurrentDevice.
            this.CodeDeviceCommInterfaceList.CollectionChanged += this.CodeDeviceCommInterfaceList_CollectionChanged;
            this._hardwareDetector = new HardwareDetector();
            // Later detector notifications call UpdateHardwareNotification with callbackInvoke
            // left at true, so they wait 200 ms. Their strings are not passed through the XML
            // character filter applied to the first list below.
            this._hardwareDetector.OnHardwareChange += this.UpdateHardwareNotification;
            this.CodeDeviceList = new ObservableCollection<CodeDevice>();

            // The async lambda becomes an async void action. SwitchMode catches its own exceptions
            // and shows them, so nothing escapes from it to the dispatcher.
            this.SwitchModeCommand = new RelayCommand<string>(async (param) => await this.SwitchMode(param));
            this.MainMenuItemCommand = new RelayCommand<string>((param) => this.MainMenuItemClickCommands(param));
            this.ToolBarButtonCommand = new RelayCommand<string>((param) => this.ToolBarButtonCommandsAsync(param));
            this.AdvancedImageCommand = new RelayCommand<string>((param) => this.AdvancedImageCommands(param));
            // Assigned to a static member of CodeDevice, so every reader row shares this command,
            // and the last constructed view model's LaunchLockUnlockDlg handles it. The command
            // parameter must be a CodeDevice.
            CodeDevice.LockUnLockCommand = new RelayCommand<object>((param) => this.LaunchLockUnlockDlg(param));
            
            // Characters that XML does not accept are stripped first, because UpdateHardwareList
            // wraps this text in a root element and parses it with XmlDocument.LoadXml.
            string hardwareList = CodeDeviceViewModel.RemoveTroublesomeCharacters(this._hardwareDetector.CurrentHardware);
            if (defaultInstance != null)
            {
                // Name changes of the default reader go to SelectedCodeDeviceNamedChanged, which
                // takes keyboard-mode readers out of that mode or prompts for the switch.
                defaultInstance.OnDeviceNameChange += this.SelectedCodeDeviceNamedChanged;
            }

            // The first scan passes false, so it waits 3000 ms instead of 200 before parsing. The
            // method is async void, so the constructor carries on and returns before any reader is
            // listed.
            this.UpdateHardwareNotification(hardwareList, false);
            this.SelectedTab = TabItems.DownloadTab;
            // Refresh can always execute; RefreshReaders itself handles the case where no reader
            // is current.
            this.Refresh = new RelayCommand(this.RefreshReaders, () => { return true; });
            this.CloseCommand = new RelayCommand<Window>(this.CloseApplication);
            // The download view is shown first, matching the SelectedTab value set just above and
            // the ViewReader menu state applied next.
            this.CurrentViewModel = downloadViewModel;
            toolMenuViewModel.ViewBasedMenuChanges(ToolMenuItem.MenuAction.ViewReader);
            
            // Cleared at start so that the Reader, Advanced and Explorer toolbar actions are not
            // blocked.
            this.UploadingImageExactMoment = false;
            AnalyticsHelper.TrackEvent("Main", "Toolbar", "Reader");
        }

        internal void UpdateDeveloperMode(bool value)
        {
            // Developer mode only toggles the command line area of the static image uploading
            // view: true shows it and false collapses it.
            imageViewModel.CommandLineVisibility = value ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// sets reader active path
        /// </summary>
        public string ReaderActiveIconPath
        {
            get
            {
                return this._readerActiveIconPath;
            }

            set
            {
                // Like the other icon path setters, this raises PropertyChanged on every
                // assignment, even when the value is unchanged. The reset helpers and the toolbar
                // cases set these in groups so that one tab icon at a time shows its active image.
                this._readerActiveIconPath = value;
                this.OnPropertyChanged("ReaderActiveIconPath");
            }
        }

        /// <summary>
        /// sets the image active path
        /// </summary>
        public string ImageActiveIconPath
        {
            get
            {
                return this._imageActiveIconPath;
            }

            set
            {
                this._imageActiveIconPath = value;
                this.OnPropertyChanged("ImageActiveIconPath");
            }
        }

        /// <summary>
        /// sets the image editing active path
        /// </summary>
        public string EditImageActiveIconPath
        {
            get
            {
                return this._imageEditingActiveIconPath;
            }

            set
            {
                this._imageEditingActiveIconPath = value;
                this.OnPropertyChanged("EditImageActiveIconPath");
            }
        }

        /// <summary>
        /// sets file explorer active path
        /// </summary>
        public string ExplorerActiveIconPath
        {
            get
            {
                return this._explorerActiveIconPath;
            }

            set
            {
                this._explorerActiveIconPath = value;
                this.OnPropertyChanged("ExplorerActiveIconPath");
            }
        }

        /// <summary>
        /// sets the advanced reader active path
        /// </summary>
        public string AdvancedActiveIconPath
        {
            get
            {
                return this._advancedActiveIconPath;
            }

            set
            {
                this._advancedActiveIconPath = value;
                this.OnPropertyChanged("AdvancedActiveIconPath");
            }
        }

        /// <summary>
        /// Paired with MultipleActiveMenuChecked. The CurrentDevice setter and the SingleReader and
        /// MultipleReader toolbar cases set the two to opposite values, while
        /// CheckForNoConnectedReaders clears this one without setting the other.
        /// </summary>
        public bool SingleActiveMenuChecked
        {
            get
            {
                return _singleActiveMenuChecked;
            }

            set
            {
                _singleActiveMenuChecked = value;
                this.OnPropertyChanged("SingleActiveMenuChecked");
            }
        }

        /// <summary>
        /// When this is true and at least one interface is listed, TabsAreVisible returns Visible
        /// even without a current device. The CurrentDevice setter then lights the multiple-reader
        /// icon instead of the single one.
        /// </summary>
        public bool MultipleActiveMenuChecked
        {
            get
            {
                return _multipleActiveMenuChecked;
            }

            set
            {
                _multipleActiveMenuChecked = value;
                this.OnPropertyChanged("MultipleActiveMenuChecked");
            }
        }

        /// <summary>
        /// sets the Single active path
        /// </summary>
        public string SingleActiveIconPath
        {
            get
            {
                return this._singleActiveIconPath;
            }

            set
            {
                this._singleActiveIconPath = value;
                this.OnPropertyChanged("SingleActiveIconPath");
            }
        }

        /// <summary>
        /// sets the multiple active path
        /// </summary>
        public string MultipleActiveIconPath
        {
            get
            {
                return this._multipleActiveIconPath;
            }

            set
            {
                this._multipleActiveIconPath = value;
                this.OnPropertyChanged("MultipleActiveIconPath");
            }
        }

        /// <summary>
        /// Gets or sets keyboard active icon path
        /// </summary>
        public string KeyboardActiveIconPath
        {
            get
            {
                // With no device, the keyboard icon stays in its default look.
                if (this.CurrentDevice == null)
                {
                    return ImagePathContainer.KeyboardIconPathDefault;
                }

                // The three USB HID device types leave the keyboard icon at its default, and any
                // other type lights it. HIDActiveIconPath uses the same test with the results
                // swapped, so exactly one of the two icons is active whenever a device is set.
                if (CurrentDevice.DeviceType == CommunicationMode.UsbHid
                   || CurrentDevice.DeviceType == CommunicationMode.UsbHideBaseStationDevice
                   || CurrentDevice.DeviceType == CommunicationMode.UsbHidBaseStation)
                {
                    return ImagePathContainer.KeyboardIconPathDefault;
                }

                return ImagePathContainer.KeyboardIconPathActive;
            }

            set
            {
                // The value is ignored, and assigning anything only makes bindings read the getter
                // again. The icon therefore follows the current device type, not what the
                // KeyboardMode or VendorMode toolbar cases assign.
                this.OnPropertyChanged("KeyboardActiveIconPath");
            }
        }

        /// <summary>
        /// Gets or sets hid active icon path
        /// </summary>
        public string HIDActiveIconPath
        {
            get
            {
                if (this.CurrentDevice == null)
                {
                    return ImagePathContainer.HIDIconPathDefault;
                }

                if (CurrentDevice.DeviceType == CommunicationMode.UsbHid
                    || CurrentDevice.DeviceType == CommunicationMode.UsbHideBaseStationDevice
                    || CurrentDevice.DeviceType == CommunicationMode.UsbHidBaseStation)
                {
                    // Active for the three USB HID types, the reverse of KeyboardActiveIconPath.
                    return ImagePathContainer.HIDIconPathActive;
                }

                return ImagePathContainer.HIDIconPathDefault;
            }

            set
            {
                // Ignores the value and only raises the change, so that bindings re-evaluate the
                // getter.
                this.OnPropertyChanged("HIDActiveIconPath");
            }
        }

        /// <summary>
        /// Gets or sets the Multi active check visibility.
        /// </summary>
        /// <value>
        /// The multi active check visibility.
        /// </value>
        public Visibility MultiActiveCheckVisibility
        {
            get
            {
                return this._multiActiveCheckVisibility;
            }

            set
            {
                this._multiActiveCheckVisibility = value;
                // The MultipleReader toolbar case makes this Visible and the SingleReader case
                // collapses it.
                this.OnPropertyChanged("MultiActiveCheckVisibility");
            }
        }

        /// <summary>
        /// Gets or sets the reader tab visibility.
        /// </summary>
        /// <value>
        /// The tab visibility.
        /// </value>
        public Visibility ReaderTabVisibility
        {
            get
            {
                // Each tab visibility property stores a bool and returns only Visible or
                // Collapsed.
                if (!this._readerTabVisibility)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }

            internal set
            {
                // Only Visible maps to true; Hidden and Collapsed both become false and read back
                // as Collapsed. No change notification is raised here.
                this._readerTabVisibility = value == Visibility.Visible ? true : false;
            }
        }

        /// <summary>
        /// Gets or sets the image tab visibility.
        /// </summary>
        /// <value>
        /// The tab visibility.
        /// </value>
        public Visibility ImageTabVisibility
        {
            get
            {
                if (!this._imageUploadTabVisibility)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }

            internal set
            {
                // Same mapping as ReaderTabVisibility. The Image and TestImage toolbar cases,
                // CheckWhichVisibilityIsEnabled and the download branch of DataEventNotify write
                // it.
                this._imageUploadTabVisibility = value == Visibility.Visible ? true : false;
            }
        }

        /// <summary>
        /// Gets or sets the file browser tab visibility.
        /// </summary>
        /// <value>
        /// The tab visibility.
        /// </value>
        public Visibility FileBrowserTabVisibility
        {
            get
            {
                if (!this._fileBrowserTabVisibility)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }

            internal set
            {
                // Same bool mapping. CheckWhichVisibilityIsEnabled and the end of a download in
                // DataEventNotify write it.
                this._fileBrowserTabVisibility = value == Visibility.Visible ? true : false;
            }
        }

        /// <summary>
        /// Gets or sets the advanced tab visibility.
        /// </summary>
        /// <value>
        /// The tab visibility.
        /// </value>
        public Visibility AdvancedTabVisibility
        {
            get
            {
                if (!this._advancedTabVisibility)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }

            internal set
            {
                // Same bool mapping. Only the end of a download in DataEventNotify writes it in
                // this class.
                this._advancedTabVisibility = value == Visibility.Visible ? true : false;
            }
        }

        /// <summary>
        /// Gets or sets the image editing tab visibility.
        /// </summary>
        /// <value>
        /// The tab visibility.
        /// </value>
        public Visibility ImageEditingTabVisibility
        {
            get
            {
                if (!this._imageEditingTabVisibility)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }

            internal set
            {
                // Same bool mapping. The TestImage toolbar case and the end of a download in
                // DataEventNotify make it visible.
                this._imageEditingTabVisibility = value == Visibility.Visible ? true : false;
            }
        }

        public CurrentAction CDCurrentAction
        {
            get
            {
                // Read-only view of _currentAction for other classes. Most code here assigns the
                // field directly and so bypasses the internal setter.
                return this._currentAction;
            }

            internal set
            {
                if (this._currentAction != value)
                {
                    this._currentAction = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating what actions are permitted while tabs are visible.
        /// </summary>
        public InterfaceActions InterfaceAction
        {
            get
            {
                // Each read runs GetInterfaceActionsSetCurrent. That call rebuilds the flags from
                // _currentAction and may also change _currentAction to ImageEditing or set the
                // current reader's status to Ready, so even a read whose result is unused changes
                // state.
                return this.GetInterfaceActionsSetCurrent();
            }

            private set
            {
                // Private no-op setter; any assignment is discarded.
                return;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the tabs' content is visible.
        /// </summary>
        public Visibility TabsAreVisible
        {
            get
            {
                // Tabs show whenever a reader is current, or in multi-reader mode with any listed
                // interface. This path also records whether the image viewer located through
                // ViewModelDomainLocator is the shown view.
                if (this.CurrentDevice != null || (this.CodeDeviceCommInterfaceList.Count != 0 && this.MultipleActiveMenuChecked))
                {
                    this._interfaceActions.IsImageBrowsingMode = CurrentViewModel == ViewModelDomainLocator.ImageViewModel;
                    return Visibility.Visible;
                }

                // With no reader but browsing mode already on, the getter itself makes the image
                // viewer current, which raises CurrentViewModel's change as a side effect of
                // reading.
                if (this._interfaceActions.IsImageBrowsingMode)
                {
                    CurrentViewModel = ViewModelDomainLocator.ImageViewModel;
                    return Visibility.Visible;
                }

                // One-shot: the first read after an upload has completed with no reader collapses
                // the image controls, clears the flag, turns browsing mode on and keeps the tabs
                // visible. A following read goes down the other paths.
                if (ImageViewModel.OverrideImageUploadingByCompleted)
                {
                    ImageViewModel.SetImageControlsVisibility(Visibility.Collapsed);
                    ImageViewModel.OverrideImageUploadingByCompleted = false;
                    this._interfaceActions.IsImageBrowsingMode = true;
                    this._noReaderConnected = Visibility.Visible;
                    return Visibility.Visible;
                }

                // Browsing mode is recomputed from the type of the shown view, so both image view
                // model types count as browsing.
                this._interfaceActions.IsImageBrowsingMode = CurrentViewModel is ImageUploadingViewModel ||
                    CurrentViewModel is ImageViewModel;
                // Writes the backing field directly, so ReaderNotConnectedVisibile bindings get no
                // notification from here.
                this._noReaderConnected = Visibility.Visible;
                // True only when no activity flag at all is set. For example, with
                // IsUploadingImage alone set, it is false.
                bool noActiveTabs = !this._interfaceActions.IsImageBrowsingMode &&
                                    !this._interfaceActions.IsUploadingImage &&
                                    !this._interfaceActions.IsDownloadingConfiguration &&
                                    !this._interfaceActions.IsUploadingConfiguration &&
                                    !this._interfaceActions.IsDownloadingFile &&
                                    !this._interfaceActions.IsRetrievingFileList &&
                                    !this._interfaceActions.IsEditingImage;

                // Image controls are collapsed only when not browsing and at least one activity
                // flag is still set. Either way the tabs are hidden.
                if (!this._interfaceActions.IsImageBrowsingMode && !noActiveTabs)
                {
                    ImageViewModel.SetImageControlsVisibility(Visibility.Collapsed);
                }

                return Visibility.Collapsed;
            }

            set
            {
                // The value is ignored; assigning only asks bindings to run the getter again,
                // which is how RefreshReaders uses it.
                this.OnPropertyChanged("TabsAreVisible");
            }  
        }


        /// <summary>
        /// Public. Its CurrentHardware string feeds the first scan, and its OnHardwareChange event
        /// feeds every later one.
        /// </summary>
        public HardwareDetector _hardwareDetector;
        private object currentViewModel;
        /// <summary>
        /// Internal and static, so other classes in the assembly reach the tool menu.
        /// UpdateHardwareList reads a menu option through it.
        /// </summary>
        internal static ToolMenuViewModel toolMenuViewModel;
        private static DownloadViewModel downloadViewModel;
        private static ImageUploadingViewModel imageViewModel;
        private static MainMenuViewModel mainMenuViewModel;
        private static AdvancedViewModel advancedViewModel;
        private static FileBrowserTabViewModel explorerViewModel;
        /// <summary>
        /// The image viewer instance. CheckForNoConnectedReaders shows it with its main grid
        /// collapsed when no reader is listed.
        /// </summary>
        internal static ImageViewModel imageVM;
        private static ImageUploadViewModel imageUploadViewModel;
        /// <summary>
        /// Set true at the start of each UpdateHardwareList run and false at its end, including
        /// after a caught exception.
        /// </summary>
        public bool DevChangeOccurred = false;
        private bool _singleActiveMenuChecked;
        private bool _multipleActiveMenuChecked;
        /// <summary>
        /// Recomputed from SelectedTab on every read of CanCheckForMultFirmwareUpgrade. The setter
        /// acts on whatever value the last read left.
        /// </summary>
        private bool _performingMultiFirmwareUpgrade;
        private bool _performingCortexToolsUpgrade;

        /// <summary>
        /// All tabs start visible. The matching Visibility properties read and write these flags.
        /// </summary>
        private bool _imageUploadTabVisibility = true;
        private bool _fileBrowserTabVisibility = true;
        private bool _readerTabVisibility = true;
        private bool _advancedTabVisibility = true;
        private bool _imageEditingTabVisibility = true;
        private bool _menuBtnsEnabled = true;
        /// <summary>
        /// Changes only through ReaderOperation, which CDVM_OnDownloadStatusHandler updates from a
        /// device's download status.
        /// </summary>
        private bool _ReaderOperation = false;
        /// <summary>
        /// default(Visibility) is Visible, because Visible is that enum's zero value. The no-reader
        /// notice therefore starts visible until the CurrentDevice setter collapses it.
        /// </summary>
        private Visibility _noReaderConnected;
        private Visibility _listOfReadersVisibility = Visibility.Visible;
        /// <summary>
        /// -1 means no listed reader is selected. CollectionChanged sets it to the last index, or
        /// back to -1 when the list is empty.
        /// </summary>
        private int devSelectedIndex = -1;
        private string _readerActiveIconPath = ImagePathContainer.ReaderIconPathActive;
        private string _imageEditingActiveIconPath = ImagePathContainer.EditImageIconPathDefault;
        private string _imageActiveIconPath = ImagePathContainer.ImageIconPathDefault;
        private string _explorerActiveIconPath = ImagePathContainer.ExplorerIconPathDefault;
        private string _advancedActiveIconPath = ImagePathContainer.AdvancedIconPathDefault;
        private string _singleActiveIconPath = ImagePathContainer.SingleIconPathActive;
        private string _multipleActiveIconPath = ImagePathContainer.MultipleIconPathDefault;
        private Visibility _multiActiveCheckVisibility = Visibility.Collapsed;
        /// <summary>
        /// Collects the lowercased data buffers seen during the Download action, plus an "inval"
        /// marker for each rejected command.
        /// </summary>
        private List<string> downloadMessagesForCommandsRan = new List<string>();
        /// <summary>
        /// Cache of readers keyed by DeviceName. When null is assigned, the CurrentDevice setter
        /// falls back to the entry for LastValidDeviceName. The firmware-change path and
        /// ClearFluxDevices rebuild this cache.
        /// </summary>
        private Dictionary<string, CodeDevice> fluxDevices = new Dictionary<string, CodeDevice>();
        /// <summary>
        /// Created signaled, so the first WaitOne on it passes without blocking.
        /// </summary>
        private AutoResetEvent AutoUpdateEvent = new AutoResetEvent(true);
        /// <summary>
        /// Keyed by the OuterXml of each device node in the hardware list. UpdateHardwareList finds
        /// added and removed readers by comparing these keys with a new list, so a node whose XML
        /// text changes counts as one removal plus one addition.
        /// </summary>
        private Dictionary<string, ICodeDeviceComm> _connectedReader = new Dictionary<string, ICodeDeviceComm>();
        /// <summary>
        /// Static and registered with EnableCollectionSynchronization. UpdateHardwareList holds it
        /// for its whole scan, so scans never overlap, not even across instances.
        /// </summary>
        private static readonly object ItemsLock = new object();
       
        /// <summary>
        /// Starts as the shared singleton device. ClearFluxDevices reseeds the cache from it, and
        /// the firmware-change path replaces it with the reader that changed.
        /// </summary>
        private CodeDevice defaultInstance;
        private WpfDialogService dialogService;
        /// <summary>
        /// Holds the latest device object for each hardware node key, updated during every new-node
        /// pass.
        /// </summary>
        private ConcurrentDictionary<string, CodeDevice> dictionary = new ConcurrentDictionary<string, CodeDevice>();
        /// <summary>
        /// Backing field of CurrentDevice. Several methods write it directly to change the current
        /// reader without running the setter's selection and icon logic.
        /// </summary>
        private CodeDevice currentReader;
        /// <summary>
        /// default(CurrentAction) is Download, the first member, so a new view model routes data
        /// events down the Download branch.
        /// </summary>
        private CurrentAction _currentAction;
        private List<CodeDevice> MultiSelectedDevices = new List<CodeDevice>();

        /// <summary>
        /// Gets or sets the Series of CodeDevices
        /// </summary>
        /// <value>
        /// The code devices.
        /// </value>
        public ObservableCollection<ICodeDeviceComm> CodeDeviceCommInterfaceList { get; private set; }

        /// <summary>
        /// Gets or sets the refresh data command.
        /// </summary>
        /// <value>
        /// The refresh data command.
        /// </value>
        public ICommand Refresh { get; private set; }

        /// <summary>
        /// Gets or sets the close the application command.
        /// </summary>
        /// <value>
        /// The close application command.
        /// </value>
        public ICommand CloseCommand { get; private set; }

        /// <summary>
        /// Gets or sets the command to upgrade the tools software.
        /// </summary>
        public ICommand PerformCortexToolsUpgrade { get; private set; }


        /// <summary>
        /// Gets or sets the command to upgrade the firmware of multiple readers.
        /// </summary>
        public ICommand PerformMultiFirmwareUpgrade { get; private set; }
        /// <summary>
        /// Gets or sets the data event handler result data arguments.
        /// </summary>
        /// <value>
        /// The data event handler results.
        /// </value>
        public CodeDevice.DeviceDataArgs MatchingDeviceDataArguments { get; set; }

        /// <summary>
        /// Gets or sets the currently selected Tab Item
        /// </summary>
        /// <value>
        /// The selected tab.
        /// </value>
        public TabItems SelectedTab { get; set; }

        /// <summary>
        /// Gets or sets the Series of CodeDevices
        /// </summary>
        /// <value>
        /// The code devices.
        /// </value>
        public ObservableCollection<CodeDevice> CodeDeviceList { get; private set; }
        public bool CanCheckForMultFirmwareUpgrade
        {
            get
            {
                // A read reports whether the download tab is selected and stores that answer in
                // _performingMultiFirmwareUpgrade.
                this._performingMultiFirmwareUpgrade = this.SelectedTab == TabItems.DownloadTab;
                return this._performingMultiFirmwareUpgrade;
            }

            set
            {
                // The setter acts on the value left by the last read. If the download tab was not
                // selected then, it only restores the single-reader menu state, whatever value is
                // assigned.
                if (!this._performingMultiFirmwareUpgrade)
                {
                    this.MultipleActiveMenuChecked = false;
                    this.SingleActiveMenuChecked = true;
                }
                else if (value != this.SelectedTab.Equals(TabItems.DownloadTab))
                {
                    // Example: last read on the download tab, tab since changed to another, value
                    // true. Since true differs from false, the download tab is selected again and
                    // the multiple-reader menu is checked. Value true while still on the download
                    // tab equals true and is ignored.
                    this._performingMultiFirmwareUpgrade = value;
                    if (_performingMultiFirmwareUpgrade)
                    {
                        this.SelectedTab = TabItems.DownloadTab;
                        this.MultipleActiveMenuChecked = true;
                        this.SingleActiveMenuChecked = false;
                        OnPropertyChanged("CanCheckForMultFirmwareUpgrade");
                    }
                }
            }
        }

        public bool CheckForCortexToolsUpdates
        {
            get
            {
                // True only when both the stored flag and CanCheckForSoftwareUpdate are true.
                return this._performingCortexToolsUpgrade && this.CanCheckForSoftwareUpdate;
            }

            set
            {
                if (this._performingCortexToolsUpgrade != value)
                {
                    // Stored ANDed with CanCheckForSoftwareUpdate, so assigning true while updates
                    // cannot be checked stores false yet still raises the change.
                    this._performingCortexToolsUpgrade = value && this.CanCheckForSoftwareUpdate;
                    this.OnPropertyChanged("CheckForCortexToolsUpdates");
                }
            }
        }

        /// <summary>
        /// While true, the Reader, Advanced and Explorer toolbar actions return without changing
        /// the view. CheckWhichVisibilityIsEnabled sets it for a button- or command-triggered
        /// TestImage, and CheckForUpdatedStatus clears it once the shared device is idle and ready.
        /// </summary>
        internal bool UploadingImageExactMoment { get; set; }
        public void ToolViewChange(bool singleReader)
        {
            // Goes through the toolbar handler, so the switch gets the same icon, menu and view
            // changes as pressing the SingleReader or MultipleReader button.
            this.ToolBarButtonCommandsAsync(singleReader ? "SingleReader" : "MultipleReader"); 
        }

        public void ToolViewTestChange()
        {
            // Same effect as pressing the TestImage toolbar button.
            this.ToolBarButtonCommandsAsync("TestImage");
        }

        /// <summary>
        /// Gets or sets a value indicating whether functionality exists that can check for software updates.
        /// </summary>
        internal bool CanCheckForSoftwareUpdate { get; set; }

        /// <summary>
        /// Set once in the constructor, and true only when a download view model already existed
        /// and had a firmware file name.
        /// </summary>
        internal bool CanCheckForFirmwareUpgrade { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the menu buttons are enabled.
        /// </summary>
        public bool MenuBtnsEnabled
        {
            get
            {
                return this._menuBtnsEnabled;
            }

            set
            {
                this._menuBtnsEnabled = value;
                // The CurrentDevice setter turns this on whenever it selects a non-null reader in
                // its main path.
                this.OnPropertyChanged("MenuBtnsEnabled");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether reader oparation (download or upload images) is occuring.
        /// </summary>
        public bool ReaderOperation
        {
            get
            {
                return this._ReaderOperation;
            }

            set
            {
                // Notifies only on a real change, unlike most setters in this class.
                if (value != this._ReaderOperation)
                {
                    this._ReaderOperation = value;
                    this.OnPropertyChanged("ReaderOperation");
                }
            }
        }

        /// <summary>
        /// Gets or sets the visibility of the no reader connected notice.
        /// </summary>
        public Visibility ReaderNotConnectedVisibile
        {
            get
            {
                return this._noReaderConnected;
            }

            set
            {
                // TabsAreVisible and GetInterfaceActionsSetCurrent write the backing field
                // directly, so their changes reach bindings only with the next notification from
                // this setter.
                this._noReaderConnected = value;
                this.OnPropertyChanged("ReaderNotConnectedVisibile");
            }
        }


        /// <summary>
        /// Gets or sets the visibility of the list of readers.
        /// </summary>
        public Visibility ListOfReaderVisibility
        {
            get
            {
                return this._listOfReadersVisibility;
            }

            set
            {
                this._listOfReadersVisibility = value;
                this.OnPropertyChanged("ListOfReaderVisibility");
            }
        }

        /// <summary>
        /// Gets or sets the index of the selected dev.
        /// </summary>
        public int DevSelectedIndex
        {
            get
            {
                return this.devSelectedIndex;
            }

            set
            {
                // Assigning the index that is already stored does nothing.
                if (value != this.devSelectedIndex)
                {
                    this.devSelectedIndex = value;
                    OnPropertyChanged("DevSelectedIndex");
                    RaisePropertyChangedEvent("DevSelectedIndex");
                }
            }
        }

        /// <summary>
        /// Gets or sets the index of the selected tab.
        /// </summary>
        public int SelectedTabIndex
        {
            get
            {
                // Exposes the tab enum as its integer value for index-based bindings.
                return (int)this.SelectedTab;
            }

            set
            {
                // No effect when the index is unchanged, so rebinding to the same tab does not
                // reset _currentAction.
                if (this.SelectedTabIndex != value)
                {
                    this.SelectedTab = (TabItems)value;
                    // Converts through the shared integer value, so tab index 0 maps to Download,
                    // 1 to DataParse, 2 to SimpleParse and so on, in CurrentAction declaration
                    // order. The field is written directly, not through CDCurrentAction.
                    this._currentAction = (CurrentAction)this.SelectedTab;
                    this.OnPropertyChanged("SelectedTabIndex");
                }
            }
        }

        /// <summary>
        /// Gets or sets the current code device.
        /// </summary>
        public CodeDevice CurrentDevice
        {
            get
            {
                return this.currentReader;
            }

            set
            {
                // Three paths follow: the value already stored; null while a last valid device
                // name is remembered, which falls back to the cached reader; and any other value,
                // which is stored, cached and then drives selection and icons.
                var tempDevice = value;

                if (tempDevice != this.currentReader)
                {
                    // Leaving the no-reader state while the image uploading view is shown hides
                    // its open button and clears the server-newer flag. When the factory holds no
                    // devices at all, the action becomes ImageEditing.
                    if (this.currentReader == null && this.CurrentViewModel is ImageUploadingViewModel)
                    {
                        (this.CurrentViewModel as ImageUploadingViewModel).OpenImageButtonEnabled = Visibility.Hidden;
                        CurrentDeviceSingleton.VersionAtServerNewer = false;
                        var count = CodeDeviceFactory.GetDeviceCollection.Count;
                        if (count.Equals(0))
                        {
                            this._currentAction = CurrentAction.ImageEditing;
                        }
                    }

                    if (tempDevice == null && !string.IsNullOrEmpty(LastValidDeviceName))
                    {
                        // TryGetValue writes straight into the backing field. On a hit
                        // currentReader becomes the cached reader for LastValidDeviceName; on a
                        // miss it becomes null.
                        bool isFluxSeparator = this.fluxDevices.TryGetValue(LastValidDeviceName, out this.currentReader);
                        // When the remembered name ends in ten zeros and was cached, the action
                        // switches to UploadImage and currentReader goes back to the assigned null
                        // before the empty-list check.
                        if (LastValidDeviceName.EndsWith("0000000000") && isFluxSeparator)
                        {
                            this._currentAction = CurrentAction.UploadImage;
                            this._interfaceActions.IsUploadingImage = true;
                            this.currentReader = tempDevice;
                            // With no listed interface, the no-reader UI is applied and the
                            // assignment stops here.
                            if (this.CheckForNoConnectedReaders())
                            {
                                return;
                            }

                        }

                        int count = 0;
                        int countChecked = 0;
                        // Both counters test currentReader, not the loop item, so count ends
                        // either at 0 or at the list length. For example, three listed readers and
                        // an unselected cached reader give count 3.
                        foreach (ICodeDeviceComm interfaceInList in this.CodeDeviceCommInterfaceList)
                        {
                            if (this.currentReader != null)
                            {
                                if (!this.currentReader.IsSelected)
                                {
                                    count++;
                                }
                                else
                                {
                                    countChecked++;
                                }
                            }
                        }

                        // A cached reader that is not yet selected is therefore marked selected.
                        // With an empty list, 0 equals 0 and it is marked as well.
                        if (count == this.CodeDeviceCommInterfaceList.Count
                            && this.currentReader != null)
                        {
                            this.currentReader.IsSelected = true;
                        }
                        
                        // On a cache miss, the no-device icons and notifications are applied and
                        // the download tab is selected.
                        if (this.currentReader == null)
                        {
                            this.ResetIconPathsToInactive();
                            OnPropertyChanged("CurrentDevice");
                            OnPropertyChanged("KeyboardActiveIconPath");
                            OnPropertyChanged("HIDActiveIconPath");
                            OnPropertyChanged("TabsAreVisible");
                            this.SelectedTab = TabItems.DownloadTab;
                            return;
                        }
                        else if (isFluxSeparator && this.currentReader != null)
                        {
                            // On a cache hit, a reader flagged both IsReader and InUse stays
                            // current with InUse cleared; otherwise currentReader goes back to
                            // null. Neither case raises change notifications.
                            if (this.currentReader is CodeDevice cur)
                            {
                                if (cur.IsReader == true && cur.InUse == true)
                                {
                                    CurrentDevice.InUse = false;
                                    return;
                                }
                                else
                                {
                                    this.currentReader = tempDevice;
                                    return;
                                }
                            }
                            else
                            {
                                this.currentReader = tempDevice;
                                return;
                            }
                        }
                    }
                    else
                    {
                        // Stores the value. For a non-null reader it also caches the reader under
                        // its DeviceName and remembers that name in the static
                        // LastValidDeviceName, which the null path above relies on.
                        this.currentReader = tempDevice;
                        if (this.currentReader != null)
                        {
                            this.fluxDevices[currentReader.DeviceName] = this.currentReader;
                            CodeDeviceViewModel.LastValidDeviceName = this.currentReader.DeviceName;
                        }

                        // Stops here when nothing is listed; the check has already applied the
                        // no-reader UI.
                        if (this.CheckForNoConnectedReaders())
                        { 
                            return;
                        }
                       

                        // At least one interface is listed from here on, so the reader list is
                        // shown and the no-reader notice hidden.
                        this.ListOfReaderVisibility = Visibility.Visible;
                        this.ReaderNotConnectedVisibile = Visibility.Collapsed;
                        // Null with a non-empty list only resets icons and notifies; no reader
                        // becomes selected.
                        if (this.currentReader == null)
                        {
                            this.ResetIconPathsToInactive();
                            OnPropertyChanged("CurrentDevice");
                            OnPropertyChanged("KeyboardActiveIconPath");
                            OnPropertyChanged("HIDActiveIconPath");
                            OnPropertyChanged("TabsAreVisible");
                            this.SelectedTab = TabItems.DownloadTab;
                            return;
                        }

                        int count = 0;
                        // Same counting as in the null path: count equals the list length only
                        // when the new reader is not selected yet.
                        foreach (ICodeDeviceComm interfaceInList in this.CodeDeviceCommInterfaceList)
                        {
                            if (this.currentReader != null)
                            {
                                if (!this.currentReader.IsSelected)
                                {
                                    count++;
                                }                            
                            }
                        }

                        if (currentReader == null)
                        {
                            currentReader = CurrentDeviceSingleton.Single;
                        }

                        // A reader not yet marked selected is marked here when that count matches.
                        if (this.currentReader != null && count == this.CodeDeviceCommInterfaceList.Count)
                        {
                            this.currentReader.IsSelected = true;
                        }
                        
                        // Selecting a reader brings the download view forward and lights its icon.
                        // If the advanced view is current, that view stays and only its icon is
                        // lit.
                        if (this.CurrentViewModel != advancedViewModel)
                        {
                            this.CurrentViewModel = downloadViewModel;
                            this.ReaderActiveIconPath = ImagePathContainer.ReaderIconPathActive;
                            this.ResetAllExceptDownloadPathsToInactive();
                        }
                        else if (CurrentViewModel == advancedViewModel)
                        {
                            this.AdvancedActiveIconPath = ImagePathContainer.AdvancedIconPathActive;
                        }
                        else
                        {
                            this.EditImageActiveIconPath = ImagePathContainer.EditImageIconPathActive;
                            this.ImageActiveIconPath = ImagePathContainer.ImageIconPathDefault;
                        }

                        // Marked selected whatever the count above gave.
                        if (this.currentReader != null)
                        {
                            this.currentReader.IsSelected = true;
                        }
                        OnPropertyChanged("CurrentDevice");
                        OnPropertyChanged("KeyboardActiveIconPath");
                        OnPropertyChanged("HIDActiveIconPath");
                        OnPropertyChanged("TabsAreVisible");
                        // The single and multiple menu icons follow MultipleActiveMenuChecked,
                        // which this path does not change.
                        if (!this.MultipleActiveMenuChecked)
                        {
                            this.SingleActiveIconPath = ImagePathContainer.SingleIconPathActive;
                            this.SingleActiveMenuChecked = true;
                            this.MultipleActiveIconPath = ImagePathContainer.MultipleIconPathDefault;
                        }
                        else
                        {
                            this.SingleActiveIconPath = ImagePathContainer.SingleIconPathDefault;
                            this.SingleActiveMenuChecked = false;
                            this.MultipleActiveIconPath = ImagePathContainer.MultipleIconPathActive;
                        }

                        this.MenuBtnsEnabled = true;
                        if (this.currentReader == null)
                        {
                            this.ReaderNotConnectedVisibile = Visibility.Visible;
                            this.ListOfReaderVisibility = Visibility.Collapsed;
                            this.SingleActiveIconPath = ImagePathContainer.SingleIconPathDefault;
                            this.SingleActiveMenuChecked = false;
                            this.MultipleActiveIconPath = ImagePathContainer.MultipleIconPathDefault;
                            this.ResetIconPathsToInactive();
                            OnPropertyChanged("CurrentDevice");
                            OnPropertyChanged("KeyboardActiveIconPath");
                            OnPropertyChanged("HIDActiveIconPath");
                            OnPropertyChanged("TabsAreVisible");
                            this.SelectedTab = TabItems.DownloadTab;
                            return;
                        }

                        // Tells DeviceSelectionChanged about the new reader. That handler
                        // refreshes the explorer list when it is shown and offers keyboard-mode
                        // readers the HID switch.
                        this.DeviceSelectionPropertyChanged?.Invoke(this.currentReader, new PropertyChangedEventArgs(null));
                        return;
                    }
                }
                else
                {
                    // Assigning the current value does work only when both values are null: the
                    // no-reader state is refreshed. With an empty list, the reader list is also
                    // hidden and selection listeners are notified.
                    if (currentReader == null)
                    {
                        if (this.CodeDeviceCommInterfaceList.Count == 0)
                        {
                            this.ReaderNotConnectedVisibile = Visibility.Visible;
                            this.ListOfReaderVisibility = Visibility.Collapsed;
                            this.SingleActiveIconPath = ImagePathContainer.SingleIconPathDefault;
                            this.SingleActiveMenuChecked = false;
                            this.MultipleActiveIconPath = ImagePathContainer.MultipleIconPathDefault;
                            this.ResetIconPathsToInactive();
                            OnPropertyChanged("CurrentDevice");
                            OnPropertyChanged("KeyboardActiveIconPath");
                            OnPropertyChanged("HIDActiveIconPath");
                            OnPropertyChanged("TabsAreVisible");
                            this.SelectedTab = TabItems.DownloadTab;
                            this.DeviceSelectionPropertyChanged?.Invoke(this.currentReader, new PropertyChangedEventArgs(null));
                        }
                        else
                        {
                            this.ResetIconPathsToInactive();
                            OnPropertyChanged("CurrentDevice");
                            OnPropertyChanged("KeyboardActiveIconPath");
                            OnPropertyChanged("HIDActiveIconPath");
                            OnPropertyChanged("TabsAreVisible");
                            this.SelectedTab = TabItems.DownloadTab;
                            this.ReaderNotConnectedVisibile = Visibility.Visible;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the colleague notification arguments.
        /// </summary>
        /// <value>
        /// The colleague notification arguments.
        /// </value>
        internal ColleagueDataArgs NotifyColleagues
        {
            get
            {
                return this.notifyColleagues;
            }

            set
            {
                // Compared by reference, so assigning a new ColleagueDataArgs with the same
                // content still raises the event.
                if (value != this.notifyColleagues)
                {
                    this.notifyColleagues = value;
                    this.OnColleagueEvent.Invoke(this, this.notifyColleagues);
                }
            }
        }

        public static void SetMultiReaderMode()
        {
            // These flags are static on InterfaceActions and shared by all instances. Constructing
            // any InterfaceActions object sets them back to single-reader.
            InterfaceActions.IsSingleReaderOperation = false;
            InterfaceActions.IsMultipleReaderOperation = true;
        }

        public static void SetSingleReaderMode()
        {
            InterfaceActions.IsSingleReaderOperation = true;
            InterfaceActions.IsMultipleReaderOperation = false;
        }

        /// <summary>
        /// Removes any characters that are not valid in an Xml document.  Some hardware information
        /// from older readers may have these characters.
        /// </summary>
        /// <param name="inString">The in string.</param>
        /// <returns>Cleaned up string</returns>
        public static string RemoveTroublesomeCharacters(string inString)
        {
            // Null comes back as null, not as an empty string.
            if (inString == null)
            {
                return null;
            }

            StringBuilder newString = new StringBuilder();
            char ch;

            for (int i = 0; i < inString.Length; i++)
            {
                ch = inString[i];
                if (System.Xml.XmlConvert.IsXmlChar(ch))
                {
                    newString.Append(ch);
                }
            }

            return newString.ToString();
        }

        public void CloseApplication(Window window)
        {
            // Closing goes ahead only when CheckForUpdatingDevices returns true: no current
            // device, no transfer in progress, or No chosen in its warning. The image viewer is
            // closed and the tab settings saved before the window closes.
            if (this.CheckForUpdatingDevices())
            {
                imageViewModel.CloseImageViewer();
                toolMenuViewModel.SaveTabViewStngs();
                window.Close();
            }
        }

        /// <summary>
        /// Clears the flux devices list.
        /// </summary>
        /// <returns>True if unusually isn't preserved.</returns>
        internal bool ClearFluxDevices(bool clearAll = true, string respondingTo = "")
        {
            // Returns true when the cache was emptied or reseeded and false on the partial path;
            // callers in this class ignore the result.
            bool checkForStragglers = false;
            bool isFluxSeparator = this.fluxDevices.TryGetValue(CodeDeviceViewModel.LastValidDeviceName, out CodeDevice device);
            // The full clear runs when clearAll is set or when LastValidDeviceName has no cache
            // entry.
            if (clearAll || !isFluxSeparator)
            {
                this.fluxDevices.Clear();
                // With no remembered name and nothing listed, the cache is seeded with
                // defaultInstance, which becomes current through the setter, and the method
                // returns true at once.
                if (string.IsNullOrEmpty(CodeDeviceViewModel.LastValidDeviceName)
                    && this.CodeDeviceCommInterfaceList.Count == 0)
                {
                    this.fluxDevices.Add(this.defaultInstance.DeviceName, this.defaultInstance);
                    CodeDeviceViewModel.LastValidDeviceName = this.defaultInstance.DeviceName;
                    this.CurrentDevice = this.defaultInstance;
                    return true;
                }
                else if (isFluxSeparator && CodeDeviceViewModel.LastValidDeviceName.StartsWith("COM"))
                {
                    // A remembered name that starts with COM is put back after the clear, using
                    // the entry read before it, so that one reader survives.
                    this.fluxDevices[CodeDeviceViewModel.LastValidDeviceName] = device;
                }

                checkForStragglers = true;
            }
            else if (isFluxSeparator)
            {
                // Partial path: clearAll is false and the remembered reader is cached.
                bool isVcomItem = false;

                // Only the "CFR" caller rescans. Among reader entries it notes whether a name
                // starts with VCOM and ends with the cached reader's name, takes the entry whose
                // name equals that name, and then empties the cache.
                if (respondingTo == "CFR")
                {
                    foreach (var item in this.fluxDevices)
                    {
                        if (item.Value.IsReader == true)
                        {
                            if (item.Value.DeviceName.StartsWith("VCOM") && item.Value.DeviceName.EndsWith(device.DeviceName))
                            {
                                isVcomItem = true;
                            }

                            if (item.Value.DeviceName.Equals(device.DeviceName))
                            {
                                device = item.Value;
                            }
                        }
                    }

                    this.fluxDevices.Clear();
                }

                // When such a VCOM entry existed, the matched reader is put back and made current.
                // Otherwise the cache stays as this pass left it.
                if (isVcomItem)
                {
                    this.fluxDevices[device.DeviceName] = device;
                    this.CurrentDevice = device;
                }
                    
            }

            return checkForStragglers;
        }

        /// <summary>
        /// True if there is an upgrade in progress, otherwise false is returned if the update conditions are correct.
        /// </summary>
        /// <returns>Evaluation of if the upgrade is occuring, or not.</returns>
        internal bool CheckForUpdatingDevices()
        {
            // With no current device nothing can be interrupted, so the caller may go on.
            if (this.CurrentDevice == null)
            {
                return true;           
            }

            // Progress from 1 to 100 counts as a transfer under way; 0 does not.
            bool doCheck = (CurrentDevice.Progress > 0 && CurrentDevice.Progress <= 100);

            // A Ready device in that range does not warn when an image view is shown or when
            // progress is exactly 100. Example: progress 40, Ready, download view falls through
            // with doCheck still true and warns.
            if (doCheck && this.CurrentDevice.DeviceStatus == DeviceStatusOptions.Ready)
            {
                if (this.CurrentViewModel is ImageUploadingViewModel || this.CurrentViewModel is ImageViewModel)
                {
                    return true;
                }

                if (this.CurrentDevice.Progress == 100)
                {
                    return true;
                }
            }
            

            // These statuses warn whatever the progress; Rebooting at progress 0, for instance,
            // still warns.
            if (this.CurrentDevice.DeviceStatus == DeviceStatusOptions.DownloadingFile
                    || this.CurrentDevice.DeviceStatus == DeviceStatusOptions.InstallingFile
                    || this.CurrentDevice.DeviceStatus == DeviceStatusOptions.Rebooting
                    || this.CurrentDevice.DeviceStatus == DeviceStatusOptions.DownloadingConfiguration)
            {
                doCheck = true;
            }

            if (doCheck)
            {
                // The warning text depends on _currentAction: UploadImage uses the upload warning
                // and every other action uses the download warning. A null resource becomes an
                // empty message.
                string stringToChange = this._currentAction == CurrentAction.UploadImage
                    ? MainWindowRes.FileUploadExitAppWarning : MainWindowRes.FileDownloadExitAppWarning;

                // No returns true, so the caller proceeds; Yes or any other result returns false,
                // and the caller stops.
                if (this.DLGService.Show(stringToChange ?? string.Empty,
                        ResourceLibrary.Brand.Properties.Resources.WindowTitle,
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Warning) == MessageBoxResult.No)
                {
                    return true;
                }

                return false;
            }
            
            return true;
        }

        private bool CheckForNoConnectedReaders()
        {
            // Acts only when no interface is listed; callers return right after a true result.
            if (this.CodeDeviceCommInterfaceList.Count == 0)
            {
                this.ReaderNotConnectedVisibile = Visibility.Visible;
                if (this.currentReader == null)
                {
                    // The reader list is hidden only when no reader is current.
                    this.ListOfReaderVisibility = Visibility.Collapsed;
                }

                this.SingleActiveIconPath = ImagePathContainer.SingleIconPathDefault;
                this.SingleActiveMenuChecked = false;
                this.MultipleActiveIconPath = ImagePathContainer.MultipleIconPathDefault;
                this.ResetIconPathsToInactive();
                OnPropertyChanged("CurrentDevice");
                OnPropertyChanged("KeyboardActiveIconPath");
                OnPropertyChanged("HIDActiveIconPath");
                OnPropertyChanged("TabsAreVisible");
                this.SelectedTab = TabItems.DownloadTab;

                // With nothing listed, the image viewer becomes the shown view with its main grid
                // collapsed, before selection listeners are told.
                this.CurrentViewModel = CodeDeviceViewModel.imageVM;

                CodeDeviceViewModel.imageVM.MainGridVisibility = Visibility.Collapsed;
                this.DeviceSelectionPropertyChanged?.Invoke(this.currentReader, new PropertyChangedEventArgs(null));
                return true;
            }

            return false;
        }

        private void ResetIconPathsToInactive()
        {
            // Puts all five tab icons into their default look.
            this.ReaderActiveIconPath = ImagePathContainer.ReaderIconPathDefault;
            this.ImageActiveIconPath = ImagePathContainer.ImageIconPathDefault;
            this.ExplorerActiveIconPath = ImagePathContainer.ExplorerIconPathDefault;
            this.AdvancedActiveIconPath = ImagePathContainer.AdvancedIconPathDefault;
            this.EditImageActiveIconPath = ImagePathContainer.EditImageIconPathDefault;
        }

        private void ResetAllExceptDownloadPathsToInactive()
        {
            // Leaves the reader icon alone so the download tab can stay lit.
            this.ImageActiveIconPath = ImagePathContainer.ImageIconPathDefault;
            this.ExplorerActiveIconPath = ImagePathContainer.ExplorerIconPathDefault;
            this.AdvancedActiveIconPath = ImagePathContainer.AdvancedIconPathDefault;
            this.EditImageActiveIconPath = ImagePathContainer.EditImageIconPathDefault;
        }

        private void ResetAllExceptImagePathsToInactive()
        {
            // Leaves the image and image editing icons alone.
            this.ReaderActiveIconPath = ImagePathContainer.ReaderIconPathDefault;
            this.ExplorerActiveIconPath = ImagePathContainer.ExplorerIconPathDefault;
            this.AdvancedActiveIconPath = ImagePathContainer.AdvancedIconPathDefault;
        }

        private void ResetAllExceptImageEditingPathsToInactive()
        {
            // Leaves only the image editing icon alone.
            this.ReaderActiveIconPath = ImagePathContainer.ReaderIconPathDefault;
            this.ExplorerActiveIconPath = ImagePathContainer.ExplorerIconPathDefault;
            this.AdvancedActiveIconPath = ImagePathContainer.AdvancedIconPathDefault;
            this.ImageActiveIconPath = ImagePathContainer.ImageIconPathDefault;
        }

        private void CodeDeviceCommInterfaceList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Selects the last listed item after every change, so a newly added reader becomes
            // current; for example, after a third reader is added, index 2 is selected.
            // UpdateHardwareList also calls this directly with null arguments, which the body does
            // not read.
            if (this.CodeDeviceCommInterfaceList.Count > 0)
            {
                this.DevSelectedIndex = this.CodeDeviceCommInterfaceList.Count() - 1;
                if (this.DevSelectedIndex == -1)
                {
                    return;
                }

                // The item must be a CodeDevice or the cast throws. The assignment runs the full
                // CurrentDevice setter.
                this.CurrentDevice = (CodeDevice)this.CodeDeviceCommInterfaceList[DevSelectedIndex];
            }
            else
            {
                // An empty list clears the selection. When a name is remembered, assigning null
                // takes the setter's fallback to the last valid cached reader.
                DevSelectedIndex = -1;
                this.CurrentDevice = null;
            }
        }

        /// <summary>
        /// Event method that accepts notification of changes in the commsNums collection.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void CodeDeviceViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Subscribed to this view model's own PropertyChanged. A change that carries
            // MainMenuViewModel as sender is raised again on this view model under the same name,
            // which is how the menu settings methods surface their changes.
            if (sender is MainMenuViewModel)
            {
                OnPropertyChanged(e.PropertyName);
            }
            else if (sender is CodeDevice && (sender as CodeDevice).DeviceStatus == DeviceStatusOptions.Ready
                && this._currentAction == CurrentAction.UploadImage)
            {
                // A CodeDevice that reports Ready during an image upload ends the upload: the
                // action returns to Download, the upload flag clears and the device's progress bar
                // is hidden.
                this._currentAction = CurrentAction.Download;
                this._interfaceActions.IsUploadingImage = false;
                (sender as CodeDevice).ShowProgress = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Method to launch the specific pages per each panel.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private async void DeviceSelectionChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // While the explorer is shown, its file list is refreshed for the newly selected
                // reader.
                if (this.CurrentViewModel == explorerViewModel)
                {
                    ExplorerViewModel.RefreshFileList();
                }
                else if (this.CurrentViewModel != downloadViewModel || sender == null || e == null)
                {
                    // Only a null event argument while the image viewer is shown swaps back to the
                    // download view.
                    if (this.CurrentViewModel is ImageViewModel && e == null)
                    {
                        this.CurrentViewModel = downloadViewModel;
                    }
                }
            }
            catch (Exception exception)
            {
                this.dialogService?.Show(exception.Message);
            }

            // Runs for every selection change, after the view handling, and catches its own
            // exceptions.
            await this.CheckAndSwitchReaders(sender as CodeDevice);
        }

        private async void SelectedCodeDeviceNamedChanged(object sender, bool FirmwareChange)
        {
            // Firmware changes are ignored here; CDVM_OnDeviceNameChange handles those.
            if (!FirmwareChange)
            {
                if (sender is CodeDevice)
                {
                    if ((sender as CodeDevice).DeviceType == CommunicationMode.UsbKeyboardBaseStation 
                        || (sender as CodeDevice).DeviceType == CommunicationMode.UsbKeyboard)

                    {
                        // A keyboard base station is switched out of keyboard mode without asking.
                        // A plain keyboard reader only gets the HID prompt, and its answer is not
                        // used here.
                        if ((sender as CodeDevice).DeviceType == CommunicationMode.UsbKeyboardBaseStation)
                        {
                            await (sender as CodeDevice).SwitchModeAsync(false);
                        }
                        else
                        {
                            this.dialogService.SwitchToHIDMsgBox(
                                (sender as CodeDevice).DeviceCode,
                                (sender as CodeDevice).ModelName);
                        }
                    }
                }
                else if (sender is CodeDeviceViewModel && this.CurrentDevice != null
                    && (this.CurrentDevice.DeviceType == CommunicationMode.UsbKeyboardBaseStation
                    || this.CurrentDevice.DeviceType == CommunicationMode.UsbKeyboard))
                {
                    // When the view model itself is the sender, the same rule is applied to the
                    // current device.
                    if (this.CurrentDevice.DeviceType == CommunicationMode.UsbKeyboardBaseStation)
                    {
                        await this.CurrentDevice.SwitchModeAsync(false);
                    }
                    else
                    {
                        this.dialogService.SwitchToHIDMsgBox(this.CurrentDevice.DeviceCode, this.CurrentDevice.ModelName);
                    }
                }
            }
        }

        private async Task SwitchMode(string modeParam)
        {
            try
            {
                // On the device manager tab every listed reader is switched in turn, over a copy
                // of the list, so list changes during the awaits do not break the loop. Each item
                // must be a CodeDevice for the cast.
                if (this.SelectedTab == TabItems.DeviceManagerTab)
                {
                    var tmp = this.CodeDeviceCommInterfaceList.ToList();
                    var deviceEnumerator = tmp.Cast<CodeDevice>().GetEnumerator();
                    while (deviceEnumerator.MoveNext())
                    {
                        // "ToKeyBoard" asks for keyboard mode; any other string, including
                        // "FromKeyboard", asks to leave it.
                        await deviceEnumerator.Current.SwitchModeAsync(modeParam == "ToKeyBoard");
                    }
                }
                else if (this.currentReader != null)
                {
                    // On other tabs only the current reader is switched, and without one nothing
                    // happens.
                    await this.currentReader.SwitchModeAsync(modeParam == "ToKeyBoard");
                }

                // After switching, the activity flags are brought in line with the current action.
                this.ReactToChangeState(this._currentAction);
            }
            catch (Exception exception)
            {
                this.dialogService?.Show(exception.Message);
            }
        }

        private void ReactToChangeState(CurrentAction reaction)
        {
            // Terminal clears the configuration upload, image upload and file list flags.
            if (reaction == CurrentAction.Terminal)
            {
                this._interfaceActions.IsUploadingConfiguration = false;
                this._interfaceActions.IsUploadingImage = false;
                this._interfaceActions.IsRetrievingFileList = false;
            }
            else if (reaction == CurrentAction.UploadImage || this.CurrentViewModel == ImageUploadingViewModel)
            {
                // For image uploading, the upload flag stays set only while the current reader
                // reports UploadingImage or SuccessfulFileDownload; without a reader it is
                // cleared.
                this._interfaceActions.IsUploadingConfiguration = false;
                if (this.currentReader != null)
                {
                    if (this.currentReader.DeviceStatus == DeviceStatusOptions.UploadingImage
                        || this.currentReader.DeviceStatus == DeviceStatusOptions.SuccessfulFileDownload)
                    {
                        this._interfaceActions.IsUploadingImage = true;
                    }
                    else
                    {
                        this._interfaceActions.IsUploadingImage = false;
                    }
                }
                else
                {
                    this._interfaceActions.IsUploadingImage = false;
                }

                this._interfaceActions.IsRetrievingFileList = false;
            }
            else if (reaction == CurrentAction.FileUpload || this.CurrentViewModel == explorerViewModel)
            {
                // In the explorer the file list flag is set, a configuration upload is flagged
                // when the reader is uploading one, and image upload is cleared.
                if (this.currentReader != null
                    && this.currentReader.DeviceStatus == DeviceStatusOptions.UploadingConfiguration)
                {
                    this._interfaceActions.IsUploadingConfiguration = true;
                }

                this._interfaceActions.IsRetrievingFileList = true;
                this._interfaceActions.IsUploadingImage = false;
            }
        }

        private void MainMenuItemClickCommands(string mainMenuName)
        {
            // A null menu name throws; unknown names are ignored.
            if (mainMenuName == null)
            {
                throw new ArgumentNullException("mainMenuName");
            }

            if (mainMenuName == "ClearMruFiles")
            {
                MainMenuViewModel.ClearMFUCommand.Execute("ClearMruItems");
            }
            else if (mainMenuName == "FirmwareFileNameChecked")
            {
                this.ValidateFirmwareFileName(true);
            }
            else if (mainMenuName == "FirmwareFileNameUnchecked")
            {
                this.ValidateFirmwareFileName(false);
            }
            else if (mainMenuName == "AutomaticallySearchForFirmwareChecked")
            {
                this.AutomaticSearchForFirmware(true);
            }
            else if (mainMenuName == "AutomaticallySearchForFirmwareUnchecked")
            {
                this.AutomaticSearchForFirmware(false);
            }
            else if (mainMenuName == "BackgroundDownloadCurrentFirmwareChecked")
            {
                this.DoBackgroundDownloadCurrentFirmware(true);
            }
            else if (mainMenuName == "BackgroundDownloadCurrentFirmwareUnchecked")
            {
                this.DoBackgroundDownloadCurrentFirmware(false);
            }
            else if (mainMenuName == "Shut Down")
            {
                // The "Shut Down" entry runs ClearAllOutForRestart and does not close the window
                // here.
                this.ClearAllOutForRestart();
            }
        }

        private void AdvancedImageCommands(string commandName)
        {
            // Null throws. Only "SwitchToImageCurrentAction" has an effect, routing later data
            // events to the image upload branch.
            if (commandName == null)
            {
                throw new ArgumentNullException("AdvancedImageCommands");
            }

            if (commandName == "SwitchToImageCurrentAction")
            {
                this._currentAction = CurrentAction.UploadImage;
            }
        }

        /// <summary>
        /// Check box must be pressed for this
        /// </summary>
        private bool DoBackgroundDownloadCurrentFirmware(bool backgroundCheck)
        {
            // Returns the requested value in either branch; the caller ignores it.
            if (this.BackgroundDownloadCurrentFirmware != backgroundCheck)
            {
                this.BackgroundDownloadCurrentFirmware = backgroundCheck;
                // A changed setting is raised with MainMenuViewModel as sender, while an unchanged
                // one is re-raised on this view model.
                this.OnPropertyChanged(MainMenuViewModel, new PropertyChangedEventArgs("BackgroundDownloadCurrentFirmware"));
            }
            else
            {
                this.OnPropertyChanged("BackgroundDownloadCurrentFirmware");
            }

            return backgroundCheck;
        }

        /// <summary>
        /// Check box must be pressed for this
        /// </summary>
        private bool AutomaticSearchForFirmware(bool searchFWFromNowOn)
        {
            if (this.AutomaticallySearchForFirmware != searchFWFromNowOn)
            {
                this.AutomaticallySearchForFirmware = searchFWFromNowOn;
                this.OnPropertyChanged(MainMenuViewModel, new PropertyChangedEventArgs("AutomaticallySearchForFirmware"));
            }
            else
            {
                // Asking to check an option that is already checked clears it and starts the multi
                // firmware upgrade command when one is assigned. It then re-raises the change so
                // the menu shows the cleared state.
                if (searchFWFromNowOn)
                {
                    this.AutomaticallySearchForFirmware = false;
                    PerformMultiFirmwareUpgrade?.Execute("PerformFirmwareUpgrade");
                }                

                this.OnPropertyChanged("AutomaticallySearchForFirmware");
            }

            return searchFWFromNowOn;
        }

        private bool ValidateFirmwareFileName(bool validateFromNowOn)
        {
            // A changed value is raised with MainMenuViewModel as sender; an unchanged one is
            // re-raised on this view model.
            if (this.FirmwareFileNameCheck != validateFromNowOn)
            {
                this.FirmwareFileNameCheck = validateFromNowOn;
                this.OnPropertyChanged(MainMenuViewModel, new PropertyChangedEventArgs("FirmwareFileNameCheck"));
            }
            else
            {
                this.OnPropertyChanged("FirmwareFileNameCheck");
            }

            return validateFromNowOn;
        }

        private void CheckForUpdatedStatus()
        {
            // Looks at the shared singleton device, not at currentReader.
            CodeDevice codeDevice = CurrentDeviceSingleton.Single;
            if (codeDevice != null)
            {
                // Every condition must hold: accessible, progress 100, Ready status, the ready
                // status text and not in use. Otherwise UploadingImageExactMoment keeps its value.
                if (codeDevice.IsAccessible && codeDevice.Progress == 100 && codeDevice.DeviceStatus == DeviceStatusOptions.Ready
                    && codeDevice.Status == MainWindowRes.StatusReady && !codeDevice.InUse)
                {
                    this.UploadingImageExactMoment = false;
                }
            }
        }

        private async void ToolBarButtonCommandsAsync(string modeParam)
        {
            // Every command string is tracked, including unknown ones that the switch ignores. The
            // method is async void, so awaited mode switches may finish after it has returned to
            // the caller.
            AnalyticsHelper.TrackPage("Main", "Toolbar", modeParam);
            switch (modeParam)
            {
                case "Reader":
                    // The upload flag is refreshed first, and while it stays set the view does not
                    // change.
                    CheckForUpdatedStatus();
                    if (this.UploadingImageExactMoment)
                    {
                        return;
                    }
                    
                    this.CurrentViewModel = downloadViewModel;
                    this._currentAction = CurrentAction.Download;
                    // Reading InterfaceAction recomputes all flags for the Download action, and
                    // this assignment then writes into the same _interfaceActions object.
                    this.InterfaceAction.IsDownloadingFile = true;                   
                    this.ResetIconPathsToInactive();
                    // The reader icon lights only when a reader is current.
                    if (this.currentReader != null)
                    {
                        this.ReaderActiveIconPath = ImagePathContainer.ReaderIconPathActive;
                    }

                    toolMenuViewModel.ViewBasedMenuChanges(ToolMenuItem.MenuAction.ViewReader);
                    break;
                case "Advanced":
                    // This case does not call CheckForUpdatedStatus, so it depends on another
                    // action having cleared the flag.
                    if (this.UploadingImageExactMoment)
                    {
                        return;
                    }

                    this.CurrentViewModel = advancedViewModel;
                    this._currentAction = CurrentAction.Terminal;

                    // Read only for its side effect of recomputing the flags for the Terminal
                    // action.
                    var ddd = this.InterfaceAction;
                    this.ResetIconPathsToInactive();
                    if (this.currentReader != null)
                    {
                        this.AdvancedActiveIconPath = ImagePathContainer.AdvancedIconPathActive;
                    }

                    toolMenuViewModel.ViewBasedMenuChanges(ToolMenuItem.MenuAction.ViewAdvanced);
                    break;
                case "Explorer":
                    CheckForUpdatedStatus();
                    if (this.UploadingImageExactMoment)
                    {
                        return;
                    }

                    this.CurrentViewModel = explorerViewModel;
                    this._currentAction = CurrentAction.FileUpload;
                    // The explorer's file list is refreshed on entry, and file upload opening in
                    // the image view is disabled.
                    ExplorerViewModel.RefreshFileList();

                    this.InterfaceAction.IsRetrievingFileList = true;
                    imageViewModel.FileUploadOpenIsEnabled = false;
                    this.ResetIconPathsToInactive();
                    if (this.currentReader != null)
                    {
                        this.ExplorerActiveIconPath = ImagePathContainer.ExplorerIconPathActive;
                    }

                    toolMenuViewModel.ViewBasedMenuChanges(ToolMenuItem.MenuAction.ViewExplorer);
                    break;
                case "Image":
                    // If the image tab is not visible, the visibility check runs first; its result
                    // is not used.
                    if (this.ImageTabVisibility != Visibility.Visible)
                    {
                        this.CheckWhichVisibilityIsEnabled(modeParam);
                    }

                    // A device that is in use blocks the switch.
                    if (this.CurrentDevice != null && this.CurrentDevice.InUse)
                    {
                        return;
                    }

                    if (this.CurrentDevice != null)
                    {
                        this.ImageTabVisibility = Visibility.Visible;
                    }

                    imageViewModel.FileUploadOpenIsEnabled = true;

                    // Without a device, the view and action stay unchanged; only the flags change,
                    // and the image icon keeps its default look.
                    if (this.CurrentDevice != null)
                    {
                        this._currentAction = CurrentAction.UploadImage;
                        this.CurrentViewModel = imageViewModel;
                    }

                    this.InterfaceAction.IsUploadingImage = true;
                    this.ResetIconPathsToInactive();
                    if (this.CurrentDevice != null)
                    {
                        this.ImageActiveIconPath = ImagePathContainer.ImageIconPathActive;
                        toolMenuViewModel.ViewBasedMenuChanges(ToolMenuItem.MenuAction.ViewImage);
                    }
                    else
                    {
                        this.ImageActiveIconPath = ImagePathContainer.ImageIconPathDefault;
                    }

                    break;
                case "TestImage":
                    // Same pattern as Image, but this shows the image editing tab and hides the
                    // image tab.
                    if (this.ImageEditingTabVisibility != Visibility.Visible)
                    {
                        this.CheckWhichVisibilityIsEnabled(modeParam);
                    }

                    if (this.CurrentDevice != null && this.CurrentDevice.InUse)
                    {
                        return;
                    }

                    if (this.CurrentDevice != null)
                    {
                        this.ImageTabVisibility = Visibility.Collapsed;
                        this.ImageEditingTabVisibility = Visibility.Visible;
                    }

                    imageViewModel.FileUploadOpenIsEnabled = false;
                    if (this.CurrentDevice != null)
                    {
                        // With a device, the action becomes ImageViewing and the locator's image
                        // viewer is shown.
                        this._currentAction = CurrentAction.ImageViewing;
                        this.CurrentViewModel = ViewModelDomainLocator.ImageViewModel;
                    }

                    // The recomputed flags are then overridden to browsing without editing, and
                    // the image editing icon is lit even without a device.
                    var interfaceActions = this.InterfaceAction;
                    interfaceActions.IsEditingImage = false;
                    interfaceActions.IsImageBrowsingMode = true;
                    this.ResetIconPathsToInactive();
                    if (this.CurrentDevice != null)
                    {
                        toolMenuViewModel.ViewBasedMenuChanges(ToolMenuItem.MenuAction.ViewImage);
                    }

                    this.ImageActiveIconPath = ImagePathContainer.ImageIconPathDefault;
                    this.EditImageActiveIconPath = ImagePathContainer.EditImageIconPathActive;
                    break;
                case "SingleReader":
                    // Switches the download view to single-reader mode, sets the single menu icon
                    // and check, and hides the multi-select column.
                    downloadViewModel.SingleReaderMode = true;
                    this.CurrentViewModel = downloadViewModel;
                    this.ResetIconPathsToInactive();
                    this.ReaderActiveIconPath = ImagePathContainer.ReaderIconPathActive;
                    this.SingleActiveIconPath = ImagePathContainer.SingleIconPathActive;
                    this.SingleActiveMenuChecked = true;
                    this.MultipleActiveIconPath = ImagePathContainer.MultipleIconPathDefault;
                    this.MultipleActiveMenuChecked = false;
                    this.MultiActiveCheckVisibility = Visibility.Collapsed;
                    toolMenuViewModel.ViewBasedMenuChanges(ToolMenuItem.MenuAction.ViewReader);
                    break;
                case "MultipleReader":
                    // The multiple-reader counterpart: download view in multi mode, the multiple
                    // icon and check set, and the multi-select column shown.
                    downloadViewModel.SingleReaderMode = false;
                    this.CurrentViewModel = downloadViewModel;
                    this.ResetIconPathsToInactive();
                    this.ReaderActiveIconPath = ImagePathContainer.ReaderIconPathActive;
                    this.SingleActiveIconPath = ImagePathContainer.SingleIconPathDefault;
                    this.SingleActiveMenuChecked = false;
                    this.MultipleActiveIconPath = ImagePathContainer.MultipleIconPathActive;
                    this.MultipleActiveMenuChecked = true;
                    this.MultiActiveCheckVisibility = Visibility.Visible;
                    toolMenuViewModel.ViewBasedMenuChanges(ToolMenuItem.MenuAction.ViewMultiReader);
                    break;
                case "KeyboardMode":
                    // Outside the advanced view, the download view is brought forward first.
                    if (this.CurrentViewModel != AdvancedViewModel)
                    {
                        this.CurrentViewModel = downloadViewModel;
                        this.ResetIconPathsToInactive();
                        this.ReaderActiveIconPath = ImagePathContainer.ReaderIconPathActive;
                    }

                    // Both icon setters ignore the value, so this only refreshes them; the icons
                    // keep following the device type.
                    this.KeyboardActiveIconPath = ImagePathContainer.KeyboardIconPathActive;
                    this.HIDActiveIconPath = ImagePathContainer.HIDIconPathDefault;
                    // The mode switch is awaited after the icon refresh and is tracked afterwards.
                    await this.SwitchMode("ToKeyBoard");
                    AnalyticsHelper.TrackEvent("Device", "ButtonMode", "Keyboard");
                    break;
                case "VendorMode":
                    if (this.CurrentViewModel != AdvancedViewModel)
                    {
                        this.CurrentViewModel = downloadViewModel;
                        this.ResetIconPathsToInactive();
                        this.ReaderActiveIconPath = ImagePathContainer.ReaderIconPathActive;
                    }

                    this.KeyboardActiveIconPath = ImagePathContainer.KeyboardIconPathDefault;
                    this.HIDActiveIconPath = ImagePathContainer.HIDIconPathActive;
                    AnalyticsHelper.TrackEvent("Device", "ButtonMode", "HID");
                    await this.SwitchMode("FromKeyboard");
                    break;
                case "Exit":
                    // Shuts down with exit code 0 only when CheckForUpdatingDevices allows it,
                    // saving the tab settings first.
                    if (this.CheckForUpdatingDevices())
                    {
                        toolMenuViewModel.SaveTabViewStngs();
                        Application.Current.Shutdown(0);
                    }

                    break;
                case "EnableViews":
                    // Outside the advanced view this returns to the download view. Inside it, the
                    // action becomes Terminal and the advanced icon is lit. Tab settings are then
                    // checked and kept in either case.
                    if (this.CurrentViewModel != AdvancedViewModel)
                    {
                        this.CurrentViewModel = downloadViewModel;
                        this.ResetIconPathsToInactive();
                        this.ReaderActiveIconPath = ImagePathContainer.ReaderIconPathActive;
                        toolMenuViewModel.ViewBasedMenuChanges(ToolMenuItem.MenuAction.ViewReader);
                    }
                    else
                    {
                        this._currentAction = CurrentAction.Terminal;
                        this.AdvancedActiveIconPath = ImagePathContainer.AdvancedIconPathActive;
                        toolMenuViewModel.ViewBasedMenuChanges(ToolMenuItem.MenuAction.ViewAdvanced);
                    }

                    toolMenuViewModel.CheckAndRetainViewStngs();
                    break;
                case "DisableViews":
                    // The advanced view stays if it is shown, but the reader icon and reader menu
                    // state are applied in every case.
                    if (CurrentViewModel != AdvancedViewModel)
                    {
                        this.CurrentViewModel = downloadViewModel;
                    }

                    toolMenuViewModel.CheckAndRetainViewStngs();
                    this.ResetIconPathsToInactive();
                    this.ReaderActiveIconPath = ImagePathContainer.ReaderIconPathActive;
                    toolMenuViewModel.ViewBasedMenuChanges(ToolMenuItem.MenuAction.ViewReader);
                    break;
                case "ImageUpload":
                    // Shows the image upload view and routes data events to the upload branch;
                    // icons are left as they are.
                    this._currentAction = CurrentAction.UploadImage;
                    this.CurrentViewModel = imageUploadViewModel;
                    break;
                default:
                    break;
            }
        }

        private bool CheckWhichVisibilityIsEnabled(string paramValue)
        {
            // Called only when the target tab is hidden. It adjusts tab visibility and icons for
            // the requested switch and returns whether the switch may go on, a result the callers
            // ignore.
            bool canContinue = true;
            if (paramValue == "TestImage")
            {
                // The TestImage branch returns true after setting the visibilities.
                this.ResetAllExceptImageEditingPathsToInactive();
                if (paramValue != "TestImage")
                {
                    return false;
                }

                // paramValue is "TestImage" here, so all three comparisons are false and the
                // image, reader and file browser tabs are all collapsed.
                this.ImageTabVisibility = paramValue == "Image" ? Visibility.Visible : Visibility.Collapsed;
                this.ReaderTabVisibility = paramValue == "Reader" ? Visibility.Visible : Visibility.Collapsed;
                this.FileBrowserTabVisibility = paramValue == "Explorer" ? Visibility.Visible : Visibility.Collapsed;

                // Unless the action is already ImageEditing it becomes ImageViewing. A button- or
                // command-triggered upload also sets UploadingImageExactMoment, which blocks
                // Reader, Advanced and Explorer until it is cleared.
                if (this.CDCurrentAction != CurrentAction.ImageEditing)
                {
                    this.CDCurrentAction = CurrentAction.ImageViewing;
                    if (paramValue == "TestImage" && CodeDevice.ImageUploadTriggeredByButtonOrAdvCmds)
                    {
                        this.UploadingImageExactMoment = true;
                        this.ResetAllExceptImagePathsToInactive();
                    }
                }

                return true;
            }
            
            // During an upload moment only Image is allowed; any other target leaves the image
            // icons and is refused.
            if (this.UploadingImageExactMoment == true && paramValue != "Image")
            {
               this.ResetAllExceptImagePathsToInactive();
               return false;
            }

            // While the UploadImage action holds, only Image is allowed, and it swaps the download
            // flag for the upload flag.
            if (this.CDCurrentAction == CurrentAction.UploadImage)
            {
                this.ResetAllExceptImagePathsToInactive();
                if (paramValue != "Image")
                {
                    return false;
                }

                this._interfaceActions.IsDownloadingFile = false;
                this._interfaceActions.IsUploadingImage = true;
                return true;
            }

            // Reader while the image tab shows and no download is flagged makes the reader tab
            // visible.
            if (paramValue == "Reader" && this.ImageTabVisibility == Visibility.Visible && !this._interfaceActions.IsDownloadingFile)
            {
                if (this._currentAction != CurrentAction.UploadImage)
                {
                    this.ReaderTabVisibility = Visibility.Visible;
                    return true;
                }

                this.ResetAllExceptImagePathsToInactive();
                return false;
            }
            else if (paramValue == "Reader")
            {
                // Reader in any other situation also makes the reader tab visible.
                this.ReaderTabVisibility = Visibility.Visible;
                return true;
            }

            // Image while the reader tab shows and no upload is flagged is allowed when the action
            // is not Download or when the device is in a finished or ready state. Example:
            // Download with status DownloadingFile is refused, and the download icons stay.
            if (paramValue == "Image" && this.ReaderTabVisibility == Visibility.Visible
                && !this._interfaceActions.IsUploadingImage)
            {
                if (this._currentAction != CurrentAction.Download
                    || (this.CurrentDevice != null && (this.CurrentDevice.DeviceStatus == DeviceStatusOptions.FailedFileDownload
                    || this.CurrentDevice.DeviceStatus == DeviceStatusOptions.SuccessfulFileDownload
                    || this.CurrentDevice.DeviceStatus == DeviceStatusOptions.Ready)))
                {
                    this.ImageTabVisibility = paramValue == "Image" ? Visibility.Visible : Visibility.Collapsed;
                    this._interfaceActions.IsImageBrowsingMode = true;
                    return true;
                }
                else
                {
                    this.ResetAllExceptDownloadPathsToInactive();
                    return false;
                }
               
            }
            else if (paramValue == "Image")
            {
                // Image in any other situation simply shows the image tab.
                this.ImageTabVisibility = Visibility.Visible;
                return true;
            }

            // Advanced while the image tab shows and no download is flagged is allowed only when
            // no image upload is flagged, and then it flags a download.
            if (paramValue == "Advanced" && this.ImageTabVisibility == Visibility.Visible
                && !this._interfaceActions.IsDownloadingFile)
            {
                if (!this._interfaceActions.IsUploadingImage)
                {
                    this._interfaceActions.IsDownloadingFile = true;
                    return true;
                }

                this.ResetAllExceptImagePathsToInactive();
                return false;
            }

            // Explorer while the image tab shows needs both the download and the upload flags set
            // to proceed.
            if (paramValue == "Explorer" && this.ImageTabVisibility == Visibility.Visible
                && !this._interfaceActions.IsRetrievingFileList)
            {
                if (this._interfaceActions.IsDownloadingFile && this._interfaceActions.IsUploadingImage)
                {
                    this.FileBrowserTabVisibility = Visibility.Visible;
                    return true;
                }

                return false;
            }
            else if (paramValue == "Explorer" && this.ReaderTabVisibility == Visibility.Visible
                && !this._interfaceActions.IsRetrievingFileList)
            {
                // Explorer while the reader tab shows uses the same finished-or-ready test as
                // Image.
                if (this._currentAction != CurrentAction.Download || (this.CurrentDevice != null && (this.CurrentDevice.DeviceStatus == DeviceStatusOptions.FailedFileDownload || this.CurrentDevice.DeviceStatus == DeviceStatusOptions.SuccessfulFileDownload || this.CurrentDevice.DeviceStatus == DeviceStatusOptions.Ready)))
                {
                    this.FileBrowserTabVisibility = Visibility.Visible;
                    return true;
                }

                this.ResetAllExceptDownloadPathsToInactive();
                return false;
            }

            // Any target not handled above resets the icons according to whichever tab is visible,
            // and the method returns true.
            if (this.ImageTabVisibility == Visibility.Visible)
            {
                this.ResetAllExceptImagePathsToInactive();
                this.ImageActiveIconPath = ImagePathContainer.ImageIconPathDefault;
            }
            else if (this.ReaderTabVisibility == Visibility.Visible)
            {
                this.ResetAllExceptDownloadPathsToInactive();
            }

            return canContinue;
        }

        /// <summary>
        /// This method will refresh the readers by asking each reader to initialize the hardware.
        /// </summary>
        private void RefreshReaders()
        {
            if (this.currentReader == null)
            {
                // Without a current reader, the firmware help menu item is disabled,
                // TabsAreVisible is asked to re-evaluate and image opening is enabled; no reader
                // is refreshed.
                toolMenuViewModel.EnableDisableMenuItem(ToolMenuItem.MenuAction.HelpFWUpdate, false);
                this.TabsAreVisible = Visibility.Collapsed;
                imageViewModel.FileUploadOpenIsEnabled = true;
                return;
            }

            AnalyticsHelper.TrackEvent("Device", "ButtonRefresh", "Click");
            // Locks on the current reader while each listed interface re-reads its information,
            // iterating over a copy of the list.
            lock (this.currentReader)
            {
                if (this.CodeDeviceCommInterfaceList == null)
                {
                    this.CodeDeviceCommInterfaceList = new ObservableCollection<ICodeDeviceComm>();
                }

                foreach (var curCommContext in this.CodeDeviceCommInterfaceList.ToList())
                {
                    curCommContext.RefreshReaderInfo();
                }
            }
        }

        /// <summary>
        /// This method gets important hardware information and displays it in the client.
        /// This method is called when the client is started and when the hardware is changed.
        /// Notification of COM/USB (aka Hardware) changes is done by the HardwareDetector().
        /// </summary>
        /// <param name="hardwareList">The harware list.</param>
        private async void UpdateHardwareNotification(string hardwareList, bool callbackInvoke = true)
        {
            try
            {
                // Detector callbacks wait 200 ms, and the constructor's first scan waits 3000 ms,
                // before the list is parsed on a pool thread.
                await Task.Delay(callbackInvoke ? 200 : 3000);
                // Errors inside UpdateHardwareList are caught there; this catch reports failures
                // of the delay or of starting the work.
                await Task.Run(() => { this.UpdateHardwareList(hardwareList); });
            }
            catch (Exception exception)
            {
                this.dialogService?.Show(exception.Message);
            }
        }

        private async void UpdateHardwareList(string hardwareList)
        {
            try
            {
                // The whole scan holds ItemsLock, so overlapping notifications run one after
                // another, and list changes happen under the lock registered for collection
                // synchronization.
                lock (ItemsLock)
                {
                    this.DevChangeOccurred = true;
                    var xmldoc = new System.Xml.XmlDocument();

                    // The text is wrapped in a Devices root so that several top-level nodes parse
                    // as one document. Malformed text makes LoadXml throw, and the outer catch
                    // reports it.
                    hardwareList = ("<Devices>" + hardwareList) + "</Devices>";
                    xmldoc.LoadXml(hardwareList);

                    // Only the children of the first element with this tag are device nodes; when
                    // no such element exists, no reader is added.
                    var nodes8200 = xmldoc.GetElementsByTagName("CodeDevices8200");
                    System.Xml.XmlNodeList children = null;
                    if (nodes8200.Count > 0)
                    {
                        children = nodes8200[0].ChildNodes;
                    }

                    // Collects the XML of nodes that are not yet in _connectedReader; the loop
                    // further down creates and connects a device for each.
                    var disconnectedNodes = new List<string>();

                    if (children != null)
                    {
                        for (int ndx = 0; ndx < children.Count; ndx++)
                        {
                            if (!this._connectedReader.ContainsKey(children[ndx].OuterXml))
                            {
                                // With the automatic HID/vendor option checked, a new node whose
                                // device is in a keyboard mode is told to leave that mode without
                                // awaiting, and is skipped in this scan.
                                if (CodeDeviceViewModel.toolMenuViewModel.IsMenuItemChecked(MenuRestoreStngs.OptAutoHIDVendorMenu))
                                {
                                    var hidReader = CodeDeviceFactory.GetCodeDeviceCommObj(children[ndx].OuterXml, DLGService);
                                    if (hidReader != null)
                                    {
                                        CommunicationMode communicationMode = ((CodeDevice)hidReader).DeviceType;
                                        if (communicationMode == CommunicationMode.UsbKeyboard
                                            || communicationMode == CommunicationMode.UsbKeyboardBaseStation)
                                        {
                                            ((CodeDevice)hidReader).SwitchModeAsync(false);
                                            continue;
                                        }
                                    }   
                                }

                                disconnectedNodes.Add(children[ndx].OuterXml);
                            }
                        }
                    }

                    // Collects the keys of known readers whose XML text no longer occurs in the
                    // new list; each is marked for deletion and removed below.
                    var addedNodes = new List<string>();

                    foreach (string nodeInfo in this._connectedReader.Keys)
                    {
                        // A plain substring test on the wrapped text, so a key counts as present
                        // when its exact XML appears anywhere in it.
                        if (!hardwareList.Contains(nodeInfo))
                        {
                            addedNodes.Add(nodeInfo);
                            ((CodeDevice)this._connectedReader[nodeInfo]).MarkedForDeletion = true;
                        }
                    }

                    string getKey = string.Empty;
                    int getKeyValue = 0;

                    foreach (var key in addedNodes)
                    {
                        if (this._connectedReader.ContainsKey(key))
                        {
                            // The device is fetched from the factory by key before its factory
                            // entry is removed, so a reader whose info mentions Vcom_Port can
                            // still be reported with a " (VCOM)" header.
                            CodeDevice closedReader = (CodeDevice)CodeDeviceFactory.GetCodeDeviceCommObj(key, this.DLGService);
                            if (closedReader.DeviceInfo.Contains("Vcom_Port"))
                            {
                                string rdrInfo = string.Format(closedReader.RawDeviceName) + " (VCOM)";
                                this.OnCOMHardwareNotifyEvent?.Invoke(this, new COMHWEvntArgs(closedReader, rdrInfo));
                            }

                            CodeDeviceFactory.RemoveCodeDeviceCommObj(key);
                            if (this.CodeDeviceCommInterfaceList.Contains(this._connectedReader[key]))
                            {
                                try
                                {
                                    // A failed removal records the key instead of stopping the
                                    // scan; the entry still leaves _connectedReader.
                                    this.CodeDeviceCommInterfaceList.Remove(this._connectedReader[key]);
                                }
                                catch (Exception)
                                {
                                    getKey = key;
                                    getKeyValue = -1;
                                }    
                            }

                            this._connectedReader.Remove(key);
                        }
                    }

                    if (getKeyValue == -1 && string.IsNullOrEmpty(getKey)
                        && this.CodeDeviceCommInterfaceList.Contains(this._connectedReader[getKey]))
                    {
                        this.CodeDeviceCommInterfaceList.Remove(this._connectedReader[getKey]);
                    }

                    // When readers remain, the selection is cleared and the thread waits 500 ms
                    // while still holding ItemsLock. The last listed reader is then selected,
                    // listeners are told, and that reader is assigned again and marked selected.
                    if (this.CodeDeviceCommInterfaceList.Count > 0)
                    {
                        this.currentReader = null;
                        this.CurrentDevice = null;
                        Thread.Sleep(500);
                        this.CodeDeviceCommInterfaceList_CollectionChanged(null, null);

                        this.DeviceSelectionPropertyChanged?.Invoke(this.currentReader, new PropertyChangedEventArgs(null));
                        this.CurrentDevice = this.CodeDeviceCommInterfaceList.LastOrDefault() as CodeDevice;
                        if (this.CurrentDevice != null)
                        {
                            this.CurrentDevice.IsSelected = true;
                            this.currentReader.IsSelected = true;
                        }
                    }

                    foreach (var key in disconnectedNodes)
                    {
                        // Each new node is turned into a device by the factory; a node it cannot
                        // turn into a device gives null and is skipped.
                        ICodeDeviceComm temporaryInstance = CodeDeviceFactory.GetCodeDeviceCommObj(key, this.DLGService);
                        if (temporaryInstance != null)
                        {
                            CommunicationMode communicationMode = ((CodeDevice)temporaryInstance).DeviceType;
                            // Serial-port types skip this refresh. A CDC USB device has its
                            // settings rewritten through COMSettings and is refreshed with both
                            // flags. A device with no mode whose info mentions Serial_Port_CDC is
                            // closed, removed and skipped, and any other device gets a plain
                            // refresh.
                            if (communicationMode != CommunicationMode.SerialPort8200
                                && communicationMode != CommunicationMode.SerialPort)
                            {
                                if (communicationMode == CommunicationMode.UsbCDC)
                                {
                                    CodeDevice codeDevice = temporaryInstance as CodeDevice;
                                    var comSettings = new COMSettings(codeDevice.DeviceSettings);
                                    codeDevice.DeviceSettings = comSettings.ToString();
                                    codeDevice.RefreshReaderInfo(true, true);
                                }
                                else if (communicationMode == CommunicationMode.None)
                                {
                                    CodeDevice cdcDevice = temporaryInstance as CodeDevice;
                                    if (cdcDevice.DeviceInfo.Contains("Serial_Port_CDC"))
                                    {
                                        cdcDevice.CloseDevice();
                                        CodeDeviceFactory.RemoveCodeDeviceCommObj(key);
                                        this.CodeDeviceCommInterfaceList.Remove(temporaryInstance);
                                        continue;
                                    }
                                }
                                else
                                {
                                    temporaryInstance.RefreshReaderInfo();
                                }
                            }

                            // Keyboard-mode readers get fixed display names from the resources,
                            // and a keyboard base station also gets its model name set.
                            if (communicationMode == CommunicationMode.UsbKeyboard)
                            {
                                ((CodeDevice)temporaryInstance).DeviceName = MainWindowRes.CodeUsbKeyboardReader;
                            }
                            else if (communicationMode == CommunicationMode.UsbKeyboardBaseStation)
                            {
                                ((CodeDevice)temporaryInstance).DeviceName = MainWindowRes.CodeUsbKeyboardBaseStation;
                                ((CodeDevice)temporaryInstance).ModelName = MainWindowRes.CodeUsbKeyboardBaseStation;
                            }
                            else if (communicationMode == CommunicationMode.SerialPort8200)
                            {
                                // Serial-port readers are announced. A VCOM reader that is not
                                // connected is dropped from the factory and skipped, a connected
                                // one gets the " (VCOM)" suffix, and a non-VCOM reader is
                                // announced with its raw name and then closed.
                                CodeDevice vcomPrtInstance = temporaryInstance as CodeDevice;
                                string rdrInfo = string.Empty;
                                if (vcomPrtInstance.DeviceInfo.Contains("Vcom_Port"))
                                {
                                    if (!vcomPrtInstance.Connected)
                                    {
                                        CodeDeviceFactory.RemoveCodeDeviceCommObj(key);
                                        continue;
                                    }
                                    else
                                    {
                                        rdrInfo = string.Format(vcomPrtInstance.RawDeviceName) + " (VCOM)";
                                    }
                                }
                                else
                                {
                                    rdrInfo = string.Format(vcomPrtInstance.RawDeviceName);
                                }
                                
                                vcomPrtInstance.VCOMPortName = rdrInfo;
                                this.OnCOMHardwareNotifyEvent?.Invoke(this, new COMHWEvntArgs(vcomPrtInstance, rdrInfo));
                                if (!vcomPrtInstance.DeviceInfo.Contains("Vcom_Port"))
                                { 
                                    vcomPrtInstance.CloseDevice();
                                }
                            }

                            // Only unseen keys are added. Serial-port types are recorded in
                            // _connectedReader and receive the handlers below, but are not added
                            // to the visible list here.
                            if (!this._connectedReader.ContainsKey(key))
                            {
                                if (communicationMode != CommunicationMode.SerialPort8200 && communicationMode != CommunicationMode.SerialPort)
                                {
                                    // Non-keyboard readers that have a name get a lock-status
                                    // query followed by a 500 ms pause before they are listed.
                                    switch (communicationMode)
                                    {
                                        case CommunicationMode.UsbKeyboard:
                                        case CommunicationMode.UsbKeyboardBaseStation:
                                            break;
                                        default:
                                            var compatibleReader = (CodeDevice)temporaryInstance;
                                            if (!string.IsNullOrEmpty(compatibleReader.DeviceName))
                                            {
                                                compatibleReader.SendLockStatusCheck82X(string.Empty);
                                                Thread.Sleep(500);
                                            }

                                            break;
                                    }

                                    // Any listed reader with the same serial number is removed
                                    // first. The add then fires CollectionChanged, which makes
                                    // this reader current.
                                    this.CheckNRemoveDuplicates((CodeDevice)temporaryInstance);
                                    this.CodeDeviceCommInterfaceList.Add(temporaryInstance);
                                }

                                this._connectedReader.Add(key, temporaryInstance);
                                // Keyboard-mode readers are tracked but get no handlers, so their
                                // data, status and name events are not followed.
                                if (CommunicationMode.UsbKeyboard != communicationMode && CommunicationMode.UsbKeyboardBaseStation != communicationMode)
                                {
                                    CodeDevice codeReader = (CodeDevice)temporaryInstance;
                                    codeReader.PropertyChanged += this.CDVMDeviceList_PropertyChanged;
                                    codeReader.OnDeviceDataEvent += this.CDVMCodeDevice_OnDeviceDataEvent;
                                    codeReader.OnUploadImageProgress += this.CDVM_OnImageUploadProgress;
                                    codeReader.OnUploadImgProgress += this.CDVM_OnImgUploadProgress;
                                    codeReader.OnUploadImageCompleted += this.CDVM_OnUploadImageCompleted;
                                    codeReader.OnDeviceStatusUpdate += this.CDVMCodeDevice_OnDeviceStatusUpdate;
                                    codeReader.OnDeviceNameChange += this.CDVM_OnDeviceNameChange;
                                    if (communicationMode != CommunicationMode.SerialPort8200 && communicationMode != CommunicationMode.SerialPort)
                                    {
                                        // Non-serial readers run the name-change handler once
                                        // right away with FirmwareChange false, so subscribers
                                        // learn about the freshly listed reader.
                                        this.CDVM_OnDeviceNameChange(codeReader, false);
                                    }

                                    ((CodeDevice)temporaryInstance).OnDownloadStatusHandler += this.CDVM_OnDownloadStatusHandler;
                                }
                            }

                            // The dictionary ends up holding this device for the key in either
                            // branch.
                            if (this.dictionary.ContainsKey(key) && this.dictionary[key]._deviceHandle == ((CodeDevice)temporaryInstance)._deviceHandle)
                            {
                                this.dictionary[key] = (CodeDevice)temporaryInstance;
                            }
                            else
                            {
                                this.dictionary[key] = (CodeDevice)temporaryInstance;
                            }
                        }
                    }

                    // All listed readers are refreshed at the end, still under ItemsLock.
                    this.RefreshReaders();
                }
            }
            catch (Exception exception)
            {
                this.dialogService?.Show(exception.Message);
            }

            // Cleared after the lock is released, even when the scan failed.
            this.DevChangeOccurred = false;
        }

        private bool CheckNRemoveDuplicates(CodeDevice codeDevice)
        {
            try
            {
                CodeDevice duplicateDevice = null;
                foreach (CodeDevice codeDevice1 in this.CodeDeviceCommInterfaceList.Cast<CodeDevice>())
                {
                    // Only the first listed reader with the same non-empty serial number is
                    // considered; this is called before the new reader is added to the list.
                    if (!string.IsNullOrEmpty(codeDevice1.SerialNumber) && codeDevice1.SerialNumber == codeDevice.SerialNumber)
                    {
                        // A matching entry that has an IP address and is a USB base station device
                        // is kept, and the search stops.
                        if (!string.IsNullOrEmpty(codeDevice1.DeviceIpAddress)
                            && codeDevice1._type == CodeDevice.CodeUtil.Code_DeviceType.CodeDevice_UsbBaseStationDevice)
                        {
                            break;
                        }

                        // Otherwise the old entry is destroyed and then removed from the list,
                        // followed by a blocking 100 ms wait.
                        duplicateDevice = codeDevice1;
                        codeDevice1.DestroyDevice();
                        break;
                    }
                }

                if (duplicateDevice != null)
                {
                    this.CodeDeviceCommInterfaceList.Remove(duplicateDevice);
                    Task.Delay(100).Wait();
                }
            }
            catch (Exception exception)
            {
                this.dialogService?.Show(exception.Message);
            }

            // Returns false in every case; the caller ignores the result.
            return false;
        }

        private void ClearAllOutForRestart()
        {
            // Temporary image handling runs only when a last flash file folder is stored in the
            // settings.
            if (!string.IsNullOrEmpty(AppSettings.Default.LastFlashFileDir))
            {
                this.DeleteAllTemporaryFolderImageFiles();
            }
        }

        private void DeleteAllTemporaryFolderImageFiles()
        {
            if (mainMenuViewModel != null)
            {
                // Calls the main menu view model's CanExecute with true, when that view model
                // exists.
                mainMenuViewModel.CanExecute(true);
            }
        }

        /// <summary>
        /// Handles name changes from every listed reader. In the multi-reader view the event is
        /// forwarded unchanged. Otherwise a non-firmware change is forwarded from a worker thread
        /// through the UI dispatcher, and a firmware change re-caches the reader and runs the
        /// post-upgrade steps.
        /// </summary>
        private void CDVM_OnDeviceNameChange(object sender, bool FirmwareChange)
        {
            // With the multi-reader view visible, the event is forwarded as it is, on the thread
            // that raised it.
            if ((toolMenuViewModel.ViewsVisible & Views.ViewMultiReader) == Views.ViewMultiReader)
            {
                OnDeviceNameChange?.Invoke(sender, FirmwareChange);
                return;
            }

            // Starts with no free slot and a maximum of one. The worker's WaitOne blocks until the
            // Release that follows Start, so the worker proceeds only after this method has
            // reached that point.
            Semaphore _pool = new Semaphore(0, 1);
            try
            {
                if (!FirmwareChange)
                {
                    var worker = new Thread(() =>
                    {
                        _pool.WaitOne();
                        // A reader sender is forwarded on the application dispatcher, and Invoke
                        // blocks the worker until the handlers return.
                        if (sender is CodeDevice)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                this.OnDeviceNameChange?.Invoke(sender, FirmwareChange);
                            });

                            return;
                        }

                        // For other senders the current device is forwarded instead; with none,
                        // the last valid name and the cache are cleared from the worker thread.
                        if (this.CurrentDevice != null)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                this.OnDeviceNameChange?.Invoke(this.CurrentDevice, FirmwareChange);
                            });

                            return;
                        }

                        LastValidDeviceName = string.Empty;
                        this.fluxDevices.Clear();
                    });

                    worker.Start();
                    _pool.Release(1);
                    return;
                }

                if (sender is CodeDevice)
                {
                    var deviceSelected = sender as CodeDevice;                   
                    // A firmware change re-caches the reader under its current name.
                    this.fluxDevices[deviceSelected.DeviceName] = deviceSelected;
     
                    if (FirmwareChange)
                    {
                        // SetConnectedDeviceSelected may select the reader. Only a usable serial
                        // number makes it return true, in which case the event is forwarded and
                        // nothing else happens.
                        if (this.SetConnectedDeviceSelected(deviceSelected))
                        {
                            // Dispatcher.CurrentDispatcher belongs to the thread that raised the
                            // event, so these handlers run on that thread, not necessarily on the
                            // UI thread.
                            Dispatcher.CurrentDispatcher.Invoke(() =>
                            {
                                OnDeviceNameChange?.Invoke(sender, FirmwareChange);
                            });

                            return; 
                        }
                        else
                        {
                            // Otherwise the reader is refreshed and becomes the default instance
                            // and the remembered name. The backing field is cleared so the next
                            // CurrentDevice assignment counts as a change.
                            deviceSelected.RefreshReaderInfo();
                            this.defaultInstance = deviceSelected;
                            LastValidDeviceName = deviceSelected.DeviceName;
                            this.currentReader = null;
                           
                            // A reader without a model name gets one derived from its device name,
                            // and then the icons and the event are refreshed.
                            if (string.IsNullOrEmpty(deviceSelected.ModelName))
                            {
                                this.FixDeviceWithNoModelName(deviceSelected);
                                this.FixIconDisplay();
                                Dispatcher.CurrentDispatcher.Invoke(() =>
                                {
                                    OnDeviceNameChange?.Invoke(sender, FirmwareChange);
                                });

                                return;
                            }
                            else if (!this.ResetDeviceBackFromFirmwareUpgrade(deviceSelected))
                            {
                                // When no listed reader has the same name and serial, or the model
                                // is one that method rejects, only the icons are refreshed and the
                                // event is not forwarded.
                                this.FixIconDisplay();
                                return;
                            }
                            else if (deviceSelected != null)
                            {
                                // Otherwise the upgrade is completed for this reader, and the
                                // event is forwarded after this block.
                                this.FinishLaggedBootloaderUpgradeProcess(deviceSelected); 
                            }
                        }
                    }
                }
                else
                { 
                    // A non-device sender forwards the current device, or clears the remembered
                    // name and the cache when there is none.
                    if (this.CurrentDevice != null)
                    {
                        Dispatcher.CurrentDispatcher.Invoke(() =>
                        {
                            OnDeviceNameChange?.Invoke(this.CurrentDevice, FirmwareChange);
                        });
                    }
                    else
                    {
                        LastValidDeviceName = string.Empty;
                        this.fluxDevices.Clear();
                    }

                    return;
                }

                Dispatcher.CurrentDispatcher.Invoke(() =>
                {
                    OnDeviceNameChange?.Invoke(sender, FirmwareChange);
                });
            }
            catch (Exception exception)
            {
                // In the non-firmware path the semaphore is released once more, so a worker still
                // waiting can go on before the error is shown.
                if (!FirmwareChange)
                {
                    if (_pool.Release(1) > 0)
                    {
                        return;
                    }
                }

                this.dialogService?.Show(exception.Message);
            }
        }

        /// <summary>
        /// Finishes the lagged bootloader upgrade process.
        /// </summary>
        /// <param name="deviceSelected">The device selected.</param>
        private void FinishLaggedBootloaderUpgradeProcess(CodeDevice deviceSelected)
        {
            // With a single listed reader, the reader is re-cached and, for the serial numbers
            // tested there, reselected. Otherwise the cache is emptied and the reader made
            // current.
            if (this.CodeDeviceCommInterfaceList.Count.Equals(1))
            {
                FixBootloaderDeviceToCurrentDevice(deviceSelected);         
            }
            else
            {
                this.ClearFluxDevices();
                this.CurrentDevice = deviceSelected;
            }
        }

        private void FixBootloaderDeviceToCurrentDevice(CodeDevice itemSelected)
        {
            // Refreshes the reader, empties the cache and rebuilds it with just this reader,
            // setting the backing field directly.
            itemSelected.RefreshReaderInfo();
            this.ClearFluxDevices();
            CodeDeviceViewModel.LastValidDeviceName = itemSelected.DeviceName;
            this.fluxDevices[CodeDeviceViewModel.LastValidDeviceName] = itemSelected;
            this.currentReader = itemSelected;
            // Only the two literal serial numbers tested here get a firmware status and a
            // reselection. The status is UpToDate when the application version equals the server's
            // version, else No_Check.
            if (this.currentReader.SerialNumber == "0000000000" ||
                this.currentReader.SerialNumber == "0000000001")
            {
                itemSelected.FwUpdateAvailableStatus =
                    itemSelected.ApplicationFirmwareVersion == itemSelected.ApplicationFirmwareVersionAtServer ?
                        CodeDevice.FWUpdateAvailableStatus.UpToDate : CodeDevice.FWUpdateAvailableStatus.No_Check;
                this.CurrentDevice = itemSelected;
                // Collapsing and then showing the reader list raises two notifications and leaves
                // the list visible.
                this.ListOfReaderVisibility = Visibility.Collapsed;
                this.ListOfReaderVisibility = Visibility.Visible;
                this.CurrentDevice.RefreshReaderInfo();
                FixIconDisplay();
            }
        }

        /// <summary>
        /// Sets the connected device selected.
        /// </summary>
        /// <param name="deviceSelected">The device selected.</param>
        /// <returns>True if the device has a usable serial number.</returns>
        private bool SetConnectedDeviceSelected(CodeDevice deviceSelected)
        {
            // A serial number other than ten zeros counts as usable.
            bool canBeUsed = !deviceSelected.SerialNumber.Equals("0000000000");
            // A usable reader, or one with the chip model string, is refreshed, made default and
            // current, remembered by name and stored in the shared singleton; the cache is emptied
            // in between.
            if (canBeUsed || deviceSelected.ModelName.Equals("CT8200CHIP"))
            {
                deviceSelected.RefreshReaderInfo();
                this.defaultInstance = deviceSelected;
                CodeDeviceViewModel.LastValidDeviceName = deviceSelected.DeviceName;
                this.ClearFluxDevices();
                this.CurrentDevice = deviceSelected;
                // The chip model gets no firmware status, and its picture binding is refreshed.
                if (deviceSelected.ModelName.Equals("CT8200CHIP"))
                {
                    deviceSelected.FwUpdateAvailableStatus =
                    CodeDevice.FWUpdateAvailableStatus.None;
                    OnPropertyChanged("CurrentDevice");
                    OnPropertyChanged("DeviceImagePathForReaderXaml");
                }

                CurrentDeviceSingleton.Single = this.CurrentDevice;
            }

            // Only the serial test decides the result; for example, the chip model with a ten-zero
            // serial is selected, but false is returned.
            return canBeUsed;
        }

        private void FixIconDisplay()
        {
            // Raises the five notifications that redraw the current device, the mode icons, tab
            // visibility and the reader picture.
            OnPropertyChanged("CurrentDevice");
            OnPropertyChanged("KeyboardActiveIconPath");
            OnPropertyChanged("HIDActiveIconPath");
            OnPropertyChanged("TabsAreVisible");
            OnPropertyChanged("DeviceImagePathForReaderXaml");
        }

        private void FixDeviceWithNoModelName(CodeDevice deviceSelected)
        {
            string name = deviceSelected.DeviceName;
            // Example: the name "AB12 ID3" gives "AB12 " before trimming and "AB12" after. The
            // test is case-sensitive, so "id" does not match.
            if (name.Contains("ID"))
            {
                deviceSelected.ModelName = name.Substring(0, name.IndexOf("ID"));
            }

            deviceSelected.ModelName = deviceSelected.ModelName.Trim();
            // The serial number is then set to ten zeros, and no firmware status is shown.
            deviceSelected.SerialNumber = "0000000000";
            deviceSelected.FwUpdateAvailableStatus = CodeDevice.FWUpdateAvailableStatus.None;
            OnPropertyChanged("CurrentDevice");
            OnPropertyChanged("DeviceImagePathForReaderXaml");
        }

        /// <summary>
        /// Resets the device back from firmware upgrade process.
        /// </summary>
        /// <param name="deviceSelected">The device selected.</param>
        private bool ResetDeviceBackFromFirmwareUpgrade(CodeDevice deviceSelected)
        {
            var removeItemKeys = new List<string>();
            string keyForDeviceToUpdate = string.Empty;
            int interfaceCounter = 0;
            bool containsKeys = false;
            // Refreshes the reader, then blocks the calling thread for 5 seconds before selecting
            // it and storing it in the shared singleton, all before any of the checks below.
            deviceSelected.RefreshReaderInfo();
            System.Threading.Thread.Sleep(5000);
            this.CurrentDevice = deviceSelected;
            CurrentDeviceSingleton.Single = this.CurrentDevice;
            // Bootloader, chip model or empty model names return false, so the caller only
            // refreshes icons.
            if (deviceSelected.ModelName == "Bootloader"
            || deviceSelected.ModelName == "CT8200CHIP"
            || string.IsNullOrEmpty(deviceSelected.ModelName))
            {
                return false;
            }

            // containsKeys becomes true when a listed reader has the same device name and serial
            // number.
            foreach (ICodeDeviceComm possibleDevice in this.CodeDeviceCommInterfaceList)
            {
                if ((possibleDevice as CodeDevice).DeviceName == deviceSelected.DeviceName
                    && (possibleDevice as CodeDevice).SerialNumber == deviceSelected.SerialNumber)
                {
                    containsKeys = true;
                }

                interfaceCounter++;
            }

            // Among tracked readers with the same serial number, a different model marks the key
            // for removal, and the same model gives the key to update. With several such matches,
            // the last one wins.
            foreach (var kvp in this._connectedReader)
            {
                if (kvp.Value is CodeDevice)
                {
                    CodeDevice reader = kvp.Value as CodeDevice;
                    string key = kvp.Key;
                    if (containsKeys)
                    {
                        if (reader.SerialNumber == deviceSelected.SerialNumber)
                        {
                            if (deviceSelected.ModelName != reader.ModelName)
                            {
                                removeItemKeys.Add(key);
                            }
                            else
                            {
                                keyForDeviceToUpdate = key;
                            }
                        }
                    }
                }
            }

            // The tracked-reader map is updated only when there is both a listed match and an
            // update key.
            if (containsKeys && !string.IsNullOrEmpty(keyForDeviceToUpdate))
            {
                this.UpdateSelectedDeviceConnectedReadersList(deviceSelected, removeItemKeys, keyForDeviceToUpdate);
            }

            // A single-entry list is replaced by this reader. The clear and the add each fire
            // CollectionChanged, first clearing the selection and then selecting this reader.
            if (this.CodeDeviceCommInterfaceList.Count.Equals(1))
            {
                this.CodeDeviceCommInterfaceList.Clear();
                this.CodeDeviceCommInterfaceList.Add(deviceSelected);
            }

            return containsKeys;
        }

        /// <summary>
        /// Updates the selected device connected readers list.
        /// </summary>
        /// <param name="deviceSelected">The device selected.</param>
        /// <param name="removeItemKeys">The remove item keys.</param>
        private void UpdateSelectedDeviceConnectedReadersList(CodeDevice deviceSelected, List<string> removeItemKeys, string keyForDeviceToUpdate)
        {
            // Keys of tracked readers whose model changed are dropped first.
            foreach (string key in removeItemKeys)
            {
                this._connectedReader.Remove(key);
            }

            // A missing update key adds the reader under its DeviceInfo and returns before the
            // status change.
            if (!this._connectedReader.ContainsKey(keyForDeviceToUpdate))
            {
                this._connectedReader.Add(deviceSelected.DeviceInfo, deviceSelected);
                return;
            }

            else
            {
                // If the key already equals DeviceInfo, the entry is replaced in place; otherwise
                // it is re-keyed under DeviceInfo.
                if (keyForDeviceToUpdate == deviceSelected.DeviceInfo)
                {
                    this._connectedReader[keyForDeviceToUpdate] = deviceSelected;
                }
                else
                {
                    this._connectedReader.Remove(keyForDeviceToUpdate);
                    this._connectedReader.Add(deviceSelected.DeviceInfo, deviceSelected);
                }
            }

            // On both replace paths, the current device is marked up to date and refreshed.
            this.CurrentDevice.FwUpdateAvailableStatus = CodeDevice.FWUpdateAvailableStatus.UpToDate;
            this.CurrentDevice.RefreshReaderInfo();
        }

        private void CDVM_OnDownloadStatusHandler(object sender, bool DownloadStatus)
        {
            try
            {
                // The operation flag is set through the raising thread's dispatcher.
                Dispatcher.CurrentDispatcher.Invoke(() =>
                {
                    this.ReaderOperation = DownloadStatus;
                });

                // For devices whose base-type flag tested here is set, any progress from 1 to 100
                // puts the action back to Download, so data events go to the download branch.
                if (sender is CodeDevice && (sender as CodeDevice).Progress <= 100 && (sender as CodeDevice).Progress > 0
                    && (sender as CodeDevice).IsBaseA271FIPS)
                {
                    this._currentAction = CurrentAction.Download;
                }
            }
            catch (Exception exception)
            {
                this.dialogService?.Show(exception.Message);
            }
        }

        private void CDVMCodeDevice_OnDeviceStatusUpdate(object sender, CodeDevice.DeviceStatusArgs e)
        {
            try
            {
                // The status text is built through DeviceStatusUpdate on the raising thread's
                // dispatcher.
                Dispatcher.CurrentDispatcher.Invoke(() =>
                {
                    this.DeviceStatusUpdate(sender as CodeDevice, e);
                });
            }
            catch (Exception exception)
            {
                this.dialogService?.Show(exception.Message);
            }
        }

        /// <summary>
        /// Cs the VM_ on image upload progress.
        /// </summary>
        /// <param name="progress">The progress.</param>
        private void CDVM_OnImageUploadProgress(int progress)
        {
            try
            {
                // Calls the public progress delegate, if one is assigned, with the raw percentage.
                Dispatcher.CurrentDispatcher.Invoke(() =>
                {
                    OnUploadImageProgress?.Invoke(progress);
                });         
            }
            catch (Exception exception)
            {
                this.dialogService?.Show(exception.Message);
            }
        }

        /// <summary>
        /// Called when [on image upload progress].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="progress">The progress.</param>
        private void CDVM_OnImgUploadProgress(object sender, int progress)
        {
            try
            {
                // Runs the subscribers directly when already on the application's UI thread;
                // otherwise Invoke marshals them there and blocks until they finish.
                if (Application.Current.Dispatcher.CheckAccess())
                {
                    OnUploadImgProgress?.Invoke(sender, progress);
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() => { OnUploadImgProgress?.Invoke(sender, progress); });
                }
            }
            catch (Exception exception)
            {
                this.dialogService?.Show(exception.Message);
            }
        }

        /// <summary>
        /// Cs the code device_ on device data event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="CodeDevice.DeviceDataArgs"/> instance containing the event data.</param>
        private void CDVMCodeDevice_OnDeviceDataEvent(object sender, CodeDevice.DeviceDataArgs e)
        {
            try
            {
                // All data routing happens on the raising thread, and errors are shown rather than
                // passed back to the device.
                this.DataEventNotify(sender as CodeDevice, e);
            }
            catch (Exception exception)
            {
                this.dialogService?.Show(exception.Message);
            }
        }

        /// <summary>
        /// Cs the VM domain domain device_ property changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void CDVMDeviceList_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Relays device property changes with the device as sender, which this view
                // model's own PropertyChanged handler uses to end an upload on Ready.
                Dispatcher.CurrentDispatcher.Invoke(() => { this.OnPropertyChanged(sender, e); });
            }
            catch (Exception exception)
            {
                this.dialogService?.Show(exception.Message);
            }
        }

        private void CDVM_OnUploadImageCompleted(object sender, IntPtr imageData, uint imageDataLength, string imageType)
        {
            try
            {
                if (Application.Current.Dispatcher.CheckAccess())
                {
                    // Handlers run on the UI thread and finish before this method returns; the
                    // pointer and length are passed as received.
                    OnUploadImageCompleted?.Invoke(sender, imageData, imageDataLength, imageType);
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() => { OnUploadImageCompleted?.Invoke(sender, imageData, imageDataLength, imageType); });
                }
            }
            catch (Exception exception)
            {
                this.dialogService?.Show(exception.Message);
            }
        }

        private void DeviceStatusUpdate(CodeDevice device, CodeDevice.DeviceStatusArgs e)
        {
            // Maps each status to status bar text; for example, DownloadingFile at progress 45
            // gives the downloading text followed by " 45%".
            switch (e.Status)
            {
                case DeviceStatusOptions.UploadingFile:
                    device.SB_DeviceStatus = $"{MainWindowRes.StatusUploadingFile} {device.Progress}%";
                    break;
                case DeviceStatusOptions.DownloadingFile:
                    device.SB_DeviceStatus = $"{MainWindowRes.DownloadStatusDownloading} {device.Progress}%";
                    break;
                case DeviceStatusOptions.SuccessfulFileUpload:
                    // Always reports 100 percent, whatever Progress holds.
                    device.SB_DeviceStatus = $"{MainWindowRes.StatusFileUploaded + " 100"}%";
                    break;
                case DeviceStatusOptions.SuccessfulFileDownload:
                    device.SB_DeviceStatus = MainWindowRes.DownloadStatusSuccess;
                    break;
                case DeviceStatusOptions.InstallingFile:
                    device.SB_DeviceStatus = MainWindowRes.DownloadStatusInstalling;
                    break;
                case DeviceStatusOptions.Rebooting:
                    device.SB_DeviceStatus = MainWindowRes.DownloadStatusRebooting;
                    break;
                case DeviceStatusOptions.FailedFileDownload:
                    device.SB_DeviceStatus = MainWindowRes.DownloadStatusFailed;
                    break;
                // Two statuses also change the routing: UploadingImage switches to UploadImage,
                // and NotUsed switches to ImageEditing.
                case DeviceStatusOptions.UploadingImage:
                    device.SB_DeviceStatus = MainWindowRes.StatusUploadingImage;
                    this._currentAction = CurrentAction.UploadImage;
                    break;
                case DeviceStatusOptions.NotUsed:
                    device.SB_DeviceStatus = MainWindowRes.ImageEditCaption;
                    this._currentAction = CurrentAction.ImageEditing;
                    break;
                // Any other status shows the ready text and hides the progress bar.
                default:
                    device.SB_DeviceStatus = MainWindowRes.StatusReady;
                    device.ShowProgress = Visibility.Collapsed;
                    break;
            }
        }

        /// <summary>
        /// Statuses the event data notify.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="args">The <see cref="CodeDevice.DeviceDataArgs"/> instance containing the event data.</param>
        private void DataEventNotify(CodeDevice device, CodeDevice.DeviceDataArgs args)
        {
            // Data from a closed device is dropped with a message, except when the established
            // mode is SerialPort8200. That device goes on, and it is marked as a VCOM port when
            // its name starts with VCOM.
            if (!device.IsOpen)
            {
                if (device.EstablishedComm != CommunicationMode.SerialPort8200)
                {
                    this.DLGService.Show("The devices " + device.DeviceName + " is closed. Can't receive the data event notify (buffer) : " + args.buffer, MessageBoxButton.OK);
                    return;
                }
                else
                {
                    if (device.DeviceName.StartsWith("VCOM"))
                    {
                        device.ActualCommMode = CommunicationMode.VcomPort;
                    }
                }
            }

            if (this._currentAction == CurrentAction.Terminal)
            {
                // In the terminal, data from readers other than the current one is prefixed as
                // "<serial>: <data>".
                if (device != this.currentReader)
                {
                    args.buffer = device.SerialNumber + ": " + args.buffer;
                }

                // Packet, non-packet, client-parse and message data types are forwarded to the
                // advanced view.
                if (args.type == CodeDevice.CodeUtil.Code_DataType.CodeData_Packet
                    || args.type == CodeDevice.CodeUtil.Code_DataType.CodeData_NonPacket
                    || args.type == CodeDevice.CodeUtil.Code_DataType.CodeData_ClientParse
                    || args.type == CodeDevice.CodeUtil.Code_DataType.Code_MessagePacket
                    || args.type == CodeDevice.CodeUtil.Code_DataType.CodeData_Message)
                {
                    advancedViewModel.OnDataEventNotify(args.buffer);
                    // When the last message is a whole <Message>…</Message> element, its
                    // 10-character closing tag is cut, the code is appended and the tag restored.
                    // Example: "<Message>Hi</Message>" with buffer "42" becomes "<Message>Hi,
                    // Code: 42</Message>". Buffers that contain the none response are not echoed.
                    if ((!string.IsNullOrEmpty(device.LastMessageBuffer)) && device.LastMessageBuffer.StartsWith("<Message>") 
                        && device.LastMessageBuffer.EndsWith("</Message>"))
                    {
                        var timedString = device.LastMessageBuffer.Substring(0, device.LastMessageBuffer.Length - 10);
                        timedString += args.buffer.Length > 0 ? ", Code: " + args.buffer + "</Message>" : "</Message>";

                        if (!args.buffer.Contains(@"<Response Val=""0"" Description=""none"" />"))
                        {
                            advancedViewModel.OnDataEventNotify(timedString);
                        }  
                    }
                    
                    // Cleared after each forwarded packet, so the next packet does not reuse it.
                    device.LastMessageBuffer = string.Empty;
                }

                // On the download tab, terminal traffic ends any download flags.
                if (this.SelectedTab == TabItems.DownloadTab)
                {
                    this._interfaceActions.IsDownloadingConfiguration = false;
                    this._interfaceActions.IsDownloadingFile = false;
                }
            }
            else if (this._currentAction == CurrentAction.DataParse)
            {
                // DataParse keeps the latest arguments for later readers of
                // MatchingDeviceDataArguments.
                this.MatchingDeviceDataArguments = args;
            }
            else if (this._currentAction == CurrentAction.SimpleParse)
            {
                // SimpleParse and Output hand the data to the device's own callbacks when they are
                // set.
                device.SimpleParsingNotify?.Invoke(device, args);
            }
            else if (this._currentAction == CurrentAction.Output)
            {
                if (device.DataOutputNotify != null)
                {
                    device.DataOutputNotify(device, args);
                }
            }
            else if (this._currentAction == CurrentAction.UploadImage)
            {
                // During uploads the device becomes the shared singleton and the image upload view
                // reads the data. A device that is not yet Ready also marks the upload as button-
                // or command-triggered and echoes the data to the advanced view.
                CurrentDeviceSingleton.Single = device;
                ViewModelDomainLocator.ImageUploadViewModel.GetImageUpdateInformation(device, args);

                if (device.DeviceStatus != DeviceStatusOptions.Ready)
                {
                    CodeDevice.ImageUploadTriggeredByButtonOrAdvCmds = true;
                    advancedViewModel.OnDataEventNotify(args.buffer);
                }
            }
            else if (this._currentAction == CurrentAction.ImageEditing) {
                // ImageEditing only turns browsing mode on; the data itself is not used.
                this._interfaceActions.IsImageBrowsingMode = true;
            }
            else if (this._currentAction == CurrentAction.Download)
            {
                bool deviceComingFromDownLoad = false;

                // In the download branch, data from a locked device is ignored.
                if (device.IsDevice82XLocked)
                {
                    return;
                }

                // A successful download sets the success text. For the model string tested here,
                // it also moves to Terminal with the download flag cleared.
                if (device.DeviceStatus == DeviceStatusOptions.SuccessfulFileDownload)
                {
                    device.SB_DeviceStatus = MainWindowRes.DownloadStatusSuccess;
                    deviceComingFromDownLoad = true;
                    if (device.ModelName == "A271 FIPS")
                    {
                        this._currentAction = CurrentAction.Terminal;
                        this._interfaceActions.IsDownloadingFile = false;
                    }
                }

                // A buffer containing "notsupp" or "inval" in any letter case marks a rejected
                // command: it is recorded and echoed to the advanced view, both download flags are
                // cleared and processing stops.
                if (args.buffer.ToLowerInvariant().Contains("notsupp") || args.buffer.ToLower().Contains("inval"))
                  {
                    this.downloadMessagesForCommandsRan.Add("inval");
                    int firstFinal = 0;
                    if (this.downloadMessagesForCommandsRan.Contains("inval"))
                    {
                        int indexOfFirst = 1;
                        firstFinal = 1;
                        indexOfFirst = this.downloadMessagesForCommandsRan.IndexOf(this.downloadMessagesForCommandsRan.First(x => x.Equals("inval")));
                        firstFinal += this.downloadMessagesForCommandsRan.LastIndexOf(this.downloadMessagesForCommandsRan.First(x => x.Equals("inval")));
                    }

                    advancedViewModel.OnDataEventNotify(args.buffer);
                    this._interfaceActions.IsDownloadingFile = false;
                    this._interfaceActions.IsDownloadingConfiguration = false;
                    return;
                }

                // Other buffers are recorded in lowercase.
                this.downloadMessagesForCommandsRan.Add(args.buffer.ToLower());
                if (device.DeviceStatus == DeviceStatusOptions.SuccessfulFileDownload || device.DeviceStatus == DeviceStatusOptions.Ready)
                {
                    // A Ready device ends both download flags and stops processing.
                    if (device.DeviceStatus == DeviceStatusOptions.Ready)
                    {
                        this._interfaceActions.IsDownloadingConfiguration = false;
                        this._interfaceActions.IsDownloadingFile = false;
                        return;
                    }
                    else if (!deviceComingFromDownLoad && this._interfaceActions.IsDownloadingFile)
                    {
                        device.SB_DeviceStatus = MainWindowRes.DownloadStatusSuccess;
                        if (device.Progress != 100 && device.Progress != 0)
                        {
                            device.Progress = 100;
                        }

                        this._interfaceActions.IsDownloadingFile = false;
                        this._interfaceActions.IsDownloadingConfiguration = false;
                    }
                    else if (!this._interfaceActions.IsDownloadingFile && this._currentAction == CurrentAction.Download)
                    {
                        device.SB_DeviceStatus = MainWindowRes.DownloadStatusSuccess;
                        if (device.InUse)
                        {
                            device.InUse = false;
                            this.ImageTabVisibility = Visibility.Visible;
                            this.FileBrowserTabVisibility = Visibility.Visible;
                            this.AdvancedTabVisibility = Visibility.Visible;
                            this.ImageEditingTabVisibility = Visibility.Visible;
                        }
                        else
                        {
                            this.ImageEditingTabVisibility = Visibility.Visible;
                        }

                        if (device.DeviceStatus != DeviceStatusOptions.SuccessfulFileDownload)
                        {
                            device.DeviceStatus = DeviceStatusOptions.SuccessfulFileDownload;
                        }

                        if (device.Progress != 100 && device.Progress != 0)
                        {
                            device.Progress = 100;
                        }
                    }
                }

                // For the base device type tested here, the download flag follows progress: 1 to
                // 99 sets it, and 0 or 100 clears it.
                if (this._currentAction == CurrentAction.Download && device.IsBaseA271FIPS)
                {
                    if (device.Progress > 0 && device.Progress < 100)
                    {
                        this._interfaceActions.IsDownloadingFile = true;
                    }
                    else
                    {
                        this._interfaceActions.IsDownloadingFile = false;
                    }
                }
            }
        }

        private async Task<bool> CheckAndSwitchReaders(CodeDevice codeDevice)
        {
            try
            {

                if (codeDevice != null)
                {
                    // Keyboard-mode readers get the HID prompt. Yes switches the reader out of
                    // keyboard mode and returns true; No is only tracked.
                    if (codeDevice.DeviceType == CommunicationMode.UsbKeyboard || codeDevice.DeviceType == CommunicationMode.UsbKeyboardBaseStation)
                    {
                        if (this.dialogService.SwitchToHIDMsgBox(codeDevice.DeviceCode, codeDevice.ModelName) == MessageBoxResult.Yes)
                        {
                            await codeDevice.SwitchModeAsync(false);
                            AnalyticsHelper.TrackEvent("Device", "Mode Prompt", "HID/Yes");
                            return true;
                        }
                        else
                        {
                            AnalyticsHelper.TrackEvent("Device", "Mode Prompt", "HID/No");
                        }
                    }
                }
                else if (codeDevice == null && this.CurrentViewModel == DownloadViewModel)
                {
                    // With no reader, the download view shown, no current devices and the tabs
                    // hidden, the UI falls back to image browsing with file opening enabled.
                    if (DownloadViewModel.CurrentDevices.Count.Equals(0) && this.TabsAreVisible == Visibility.Collapsed)
                    {
                        this._interfaceActions.IsImageBrowsingMode = true;
                        ImageUploadingViewModel.FileUploadOpenIsEnabled = true;
                    }
                }
            }
            catch (Exception exception)
            {
                this.dialogService?.Show(exception.Message);
            }

            // False also covers declined prompts, non-keyboard readers and caught errors.
            return false;
        }

        private void LaunchLockUnlockDlg(object lockDlg)
        {
            var locks = lockDlg as CodeDevice;
            // The argument must be a CodeDevice. A visible lock button opens the lock dialog, and
            // any other visibility opens the unlock dialog.
            if (locks.LockButtonVisibile == Visibility.Visible)
            {
                LockDeviceDialogViewModel launchLockVm = new LockDeviceDialogViewModel(locks, this.DLGService);
                this.DLGService.ShowDialog(launchLockVm, DialogID.None);
            }
            else
            {
                UnlockDeviceDialogViewModel launchULockVm = new UnlockDeviceDialogViewModel(locks, this.DLGService);
                this.DLGService.ShowDialog(launchULockVm, DialogID.None);
            }
        }

        internal void UpdateDeviceSelection(bool singleReaderMode)
        {
            foreach (CodeDevice devices in this.CodeDeviceCommInterfaceList)
            {
                // Other readers of the same model as the current one are checked in multi-reader
                // mode and unchecked in single-reader mode; different models and the current
                // reader are left alone.
                if (this.CurrentDevice != null && this.CurrentDevice != devices && this.CurrentDevice.ModelName == devices.ModelName)
                {
                    devices.IsChecked = !singleReaderMode;
                }
            }
        }

        /// <summary>
        /// Sets the start status of communications.
        /// </summary>
        private InterfaceActions GetInterfaceActionsSetCurrent()
        {
            // Starts with six activity flags false, keeping the browsing and initial-update state,
            // then derives the flags from _currentAction, the current reader and the shown view.
            // Along the way it can also change _currentAction and a reader's status.
            SetAllInterfaceActionToFalse();
            if (this._currentAction == CurrentAction.Download && !this._interfaceActions.IsInitialUpdate)
            {
                this._interfaceActions.IsDownloadingFile = true;
                // In Download, the file flag holds only with a reader and outside both the
                // explorer and the image viewer.
                this._interfaceActions.IsDownloadingFile = this.currentReader != null && 
                    this.CurrentViewModel != explorerViewModel;

                if (this._interfaceActions.IsDownloadingFile)
                {
                    this._interfaceActions.IsDownloadingFile = this.CurrentViewModel != imageVM;
                }

                // With a download in effect, the file list flag is cleared, and showing the image
                // viewer turns the action into ImageEditing.
                if (this.currentReader != null && this._interfaceActions.IsDownloadingFile)
                {
                    if (this._interfaceActions.IsRetrievingFileList)
                    {
                        this.currentReader.DeviceStatus = DeviceStatusOptions.Ready;
                    }

                    this._interfaceActions.IsRetrievingFileList = false;
                    this._interfaceActions.IsEditingImage = this.CurrentViewModel == imageVM;
                    if (this._interfaceActions.IsEditingImage)
                    {
                        this._currentAction = CurrentAction.ImageEditing;
                    }
                }
                else
                {
                    // Without one, the upload and configuration flags clear. When not browsing and
                    // the no-reader notice is Visible, the notice field takes TabsAreVisible's
                    // value, whose getter may switch the shown view; otherwise, with no reader,
                    // the action becomes ImageEditing. Browsing mode is then turned on.
                    this._interfaceActions.IsUploadingImage = false;
                    this._interfaceActions.IsDownloadingConfiguration = false;
                    this._interfaceActions.IsUploadingConfiguration = false;

                    if (!this._interfaceActions.IsImageBrowsingMode && this._noReaderConnected == Visibility.Visible)
                    {
                        this._noReaderConnected = this.TabsAreVisible;
                    }
                    else if (this.currentReader == null)
                    {
                        this._currentAction = CurrentAction.ImageEditing;
                    }

                    this._interfaceActions.IsImageBrowsingMode = true;
                    return this._interfaceActions;
                }

                // With a reader outside the image uploading view, the upload flag clears and the
                // common tail below runs. Otherwise the file list and configuration flags clear,
                // and the flags are returned as they are.
                var isBrowsingMode = this.currentReader != null && this.CurrentViewModel != imageViewModel;
                if (this.currentReader != null && isBrowsingMode)
                {
                    if (this._interfaceActions.IsUploadingImage)
                    {
                        this.currentReader.DeviceStatus = DeviceStatusOptions.Ready;
                    }

                    this._interfaceActions.IsUploadingImage = false;
                }
                else
                {
                    this._interfaceActions.IsRetrievingFileList = false;
                    this._interfaceActions.IsDownloadingConfiguration = false;
                    this._interfaceActions.IsUploadingConfiguration = false;

                    return this._interfaceActions;
                }
            }
            else
            {
                // The first read after IsInitialUpdate is set clears that flag. It derives
                // downloading from the reader's status, and editing from having no reader or from
                // the ImageEditing action.
                if (this._interfaceActions.IsInitialUpdate)
                {
                    this._interfaceActions.IsInitialUpdate = false;
                    this._interfaceActions.IsDownloadingFile = this.currentReader != null && (this.currentReader.DeviceStatus == DeviceStatusOptions.DownloadingFile ||
                        this.currentReader.DeviceStatus == DeviceStatusOptions.Ready || this.currentReader.DeviceStatus == DeviceStatusOptions.SuccessfulFileDownload);
                    this._interfaceActions.IsEditingImage = this.currentReader == null || this._currentAction == CurrentAction.ImageEditing;
                    return this._interfaceActions; 
                }
                else if (this._currentAction == CurrentAction.ImageViewing)
                {
                    // ImageViewing leaves only IsEditingImage set among the activity flags.
                    this.SetAllInterfaceActionToFalse();
                    this._interfaceActions.IsEditingImage = true;
                    this._interfaceActions.IsUploadingImage = false;
                    return this._interfaceActions;
                }
            }

            // Remaining actions: FileUpload with a reader gives editing false, configuration
            // upload true and image upload false; UploadImage gives editing and image upload true.
            this._interfaceActions.IsEditingImage = this.currentReader == null || this._currentAction == CurrentAction.UploadImage;
            this._interfaceActions.IsDownloadingConfiguration = false;
            this._interfaceActions.IsUploadingConfiguration = this._currentAction == CurrentAction.FileUpload;
            this._interfaceActions.IsUploadingImage = this._currentAction == CurrentAction.UploadImage;

            return this._interfaceActions;
        }

        private InterfaceActions SetAllInterfaceActionToFalse()
        {
            // Clears six flags; IsImageBrowsingMode and IsInitialUpdate keep their values.
            this._interfaceActions.IsUploadingImage = false;
            this._interfaceActions.IsUploadingConfiguration = false;
            this._interfaceActions.IsDownloadingFile = false;
            this._interfaceActions.IsDownloadingConfiguration = false;
            this._interfaceActions.IsRetrievingFileList = false;
            this._interfaceActions.IsEditingImage = false;
            return this._interfaceActions;
        }

        /// <summary>
        /// Each view model holds one instance of these flags, but the two reader-operation flags
        /// are static and shared by every instance.
        /// </summary>
        public class InterfaceActions
        {
            /// <summary>
            /// Gets or sets a value indicating whether this view model is in initial update.
            /// </summary>
            public bool IsInitialUpdate { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether this is downloading a file.
            /// </summary>
            public bool IsDownloadingFile { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether this is uploading a configuration.
            /// </summary>
            public bool IsUploadingConfiguration { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether this is downloading a configuration.
            /// </summary>
            public bool IsDownloadingConfiguration { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether this view model is retrieving the file list.
            /// </summary>
            public bool IsRetrievingFileList { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether this view model is uploading an image.
            /// </summary>
            public bool IsUploadingImage { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether this view model is in browsing mode.
            /// </summary>
            public bool IsImageBrowsingMode { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether this view model is in editing image mode.
            /// </summary>
            public bool IsEditingImage { get; set; }

            /// <summary>
            /// IsRetrievingFileList and IsInitialUpdate keep their default false. Creating any
            /// instance resets the static reader mode to single, undoing an earlier
            /// SetMultiReaderMode.
            /// </summary>
            public InterfaceActions()
            {
                this.IsDownloadingFile = false;
                this.IsUploadingConfiguration = false;
                this.IsDownloadingConfiguration = false;
                this.IsImageBrowsingMode = false;
                this.IsUploadingImage = false;
                this.IsEditingImage = false;
                InterfaceActions.IsSingleReaderOperation = true;
                InterfaceActions.IsMultipleReaderOperation = false;
            }

            /// <summary>
            /// Static, with an initial value of true before any instance exists.
            /// </summary>
            public static bool IsSingleReaderOperation { get; set; } = true;

            public static bool IsMultipleReaderOperation { get; set; }
        }

        public class COMHWEvntArgs
        {
            /// <summary>
            /// Tag carries the reader object, and Header carries its display name.
            /// </summary>
            public object Tag;
            public string Header;
            public COMHWEvntArgs(object tag, string header)
            {
                Tag = tag;
                Header = header;
            }
        }

        public class ColleagueDataArgs
        {
            /// <summary>
            /// Sender and message are stored as given; the NotifyColleagues setter raises its event
            /// with this object.
            /// </summary>
            public object Sender;
            public string Message;
            public ColleagueDataArgs(object sender, string message)
            {
                this.Sender = sender;
                this.Message = message;
            }
        }

        /// <summary>
        /// Callback delegate for a device name change.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="FirmwareChange">Whether the change comes from a firmware change.</param>
        public delegate Task DeviceNameChange(object sender, bool FirmwareChange);
    }
}
