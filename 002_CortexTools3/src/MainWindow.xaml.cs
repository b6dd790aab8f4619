/*
 * Code-behind for the main WPF window. It sets the thread cultures, installs a CodeDeviceViewModel
 * as DataContext, hooks the Win32 message loop once the window handle exists, and runs its own
 * minimize, maximize, restore and close commands. Menu clicks pass through
 * CheckForUIControlClicked, GetRegisteredMenuItemInformation and MenuItemIsSafeToRegister; a COM
 * Ports click can rebuild the shared device collection from a VCOM device and the current device.
 * The command handlers and the StateChanged handler share lastExecutedRoutedEventArgs,
 * trueMinimize, lastWindowState and two counters. Closing goes through Window_Closing, which
 * removes the hook and may delete cached image files, and WaitForExistingFWU blocks closing while
 * it is set.
 */
using Bravilio.Extensions;
using Bravilio.Mvvm.Domain;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using ResourceLibrary.Brand.Properties;
using CortexTools3.Settings;
using System.Windows.Interop;
using Bravilio.Mvvm.VMDomain;
using Bravilio.Mvvm.ViewModel;
using System.Reflection;
using System.Windows.Controls;
using System.IO;
using System.Windows.Media.Animation;
using System.Threading;
using System.Globalization;

namespace CortexTools3
{
  /// <summary>
  /// Interaction logic for MainWindow.xaml
  /// </summary>
  public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /*
            PINVOKE used to obtain the base activity's window attributes to later send to SetWindowLong
            in order to clear the flag after all other dialogs are canceled / closed
        */
        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern IntPtr GetActiveWindow();

        /// <summary>
        /// WndProc uses this to get the session-wide message ids for "QueryCancelAutoPlay" and
        /// "CloseWindow". The same string yields the same id for every caller in the session.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern uint RegisterWindowMessage(string lpString);

        /// <summary>
        /// WndProc calls this with index 0 and value 0 when the QueryCancelAutoPlay message
        /// arrives.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);

        [DllImport("user32.dll")]
        private static extern int SetWindowPos(IntPtr hwnd, int hwndInsertAfter, int x, int y, int cx, int cy, int uFlags);

        private const int GWL_STYLE = -16;                /* Obtain current window style */
        private const int WS_MINIMIZEBOX = 0x00020000;    /* Window has a minimize button */
        private const int SC_CLOSE = 0xF060;              /* Request to close window. */
        private const int WM_SYSCOMMAND = 0x0112;         /* WM_SYSCOMMAND message */

        /// <summary>
        /// Raised through RaisePropertyChangedEvent and OnPropertyChanged. When OnPropertyChanged
        /// finds no subscriber, it attaches MainWindowPropertyChanged first, so the event has a
        /// handler from then on.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Holds the property name resolved for each expression passed to
        /// OnPropertyChanged&lt;TProperty&gt;. Keys compare by reference, so only the same
        /// expression instance finds an existing entry.
        /// </summary>
        private readonly IDictionary<object, string> expressionDictionary = new Dictionary<object, string>();

        private static readonly string locationLanguage = ResourceLibrary.Brand.Properties.Resources.BaseRegistryPath;
        /// <summary>
        /// Static, so all windows share it. It starts from the resource default and the constructor
        /// replaces it with the result of Utility.SetCurrentLanguage.
        /// </summary>
        private static string languageShortAccronym = ResourceLibrary.Brand.Properties.Resources.DefaultLanguageDescriptor;
        /// <summary>
        /// Shared settings object. GetCurrentSettings creates it on its first call and only updates
        /// it on later calls.
        /// </summary>
        private static CurrentSettings _settings;

        // to start close / exiting the program
        private static readonly bool _stopProcessingUpgrade = false;
        /// <summary>
        /// Zero means the message id has not been registered yet. WndProc registers it lazily and
        /// sets it back to zero after handling the message, so the next message registers it again.
        /// </summary>
        public uint queryCancelAutoPlay = 0;
        public uint queryExitWindow = 0;
        /// <summary>
        /// Backing field of WaitForExistingFWU. While it is true, Window_Closing cancels a Closing
        /// event, and the close command and WndProc skip their close handling.
        /// </summary>
        private static bool _stopExiting = false;
        /// <summary>
        /// Set true by the minimize command and false by maximize or restore. A true value makes a
        /// later minimize only record the window state in SetWindowStateMinizedWhenCommanded.
        /// </summary>
        private bool trueMinimize = false;
        private static bool _singleReaderSelected = true;
        /// <summary>
        /// Both counters start at 1, so the first increment in HandleDiffWindowStatesWhenMinimized
        /// gives 2, an even number, and switches the window state.
        /// </summary>
        private int counterMaximizedWhenMinimized = 1;
        private int counterRestoredWhenMinimized = 1;
        /// <summary>
        /// CreateVcomDeviceFromMenuItem replaces the device collection only while this is not true.
        /// </summary>
        private static bool _checkDeviceIsVCOM;
        /// <summary>
        /// The setter writes only when the value differs. Because the field is static, the flag
        /// applies to every window.
        /// </summary>
        public static bool WaitForExistingFWU { get { return _stopExiting; } set { if (value != _stopExiting) { _stopExiting = value; } } }
        /// <summary>
        /// Set true by WndProc when a system close command arrives, and reset to false when the
        /// window source is initialized.
        /// </summary>
        public bool ClosedByXButtonOrAltF4 { get; private set; }
        private static ActionDescriptor _currentAction = ActionDescriptor.Unknown;

        /// <summary>
        /// HwndSource of this window, which carries the WndProc hook added in
        /// MainWindow_SourceInitialized.
        /// </summary>
        private HwndSource? src;
        /// <summary>
        /// Arguments of the last executed window command. CommandBinding_CanExecute clears them,
        /// and the StateChanged handler and PerformSystemWindowChangeWhenCommanded read the command
        /// name from them.
        /// </summary>
        private System.Windows.Input.ExecutedRoutedEventArgs? lastExecutedRoutedEventArgs;
        /// <summary>
        /// The last Normal, Maximized or Minimized state the StateChanged handling recorded.
        /// HandleDiffWindowStatesWhenMinimized uses it to choose which state to switch to.
        /// </summary>
        private WindowState lastWindowState;

        // System Attributes for PINVOKE obtained from MainWindow_SourceInitialized
        private IntPtr _windowHandle;

        /// <summary>
        /// Runs once, before the first window is created. It builds a new CultureInfo from the
        /// current culture's name and installs it as the culture and UI culture of this thread and
        /// as the default for threads created later.
        /// </summary>
        static MainWindow()
        {
            var currentCultureStatement = Thread.CurrentThread.CurrentCulture.Name;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(currentCultureStatement);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(currentCultureStatement);
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo(currentCultureStatement);
            CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo(currentCultureStatement);
        }

        /// <summary>
        /// The value lives in a static field. Setting it raises a change notification only when the
        /// new value differs.
        /// </summary>
        internal string LanguageShortAccronym
        {
            get => languageShortAccronym;

            set
            {
                if (languageShortAccronym != value)
                {
                    languageShortAccronym = value;
                    // If nothing has subscribed yet, RaisePropertyChangedEvent takes the
                    // SetProperty path, which ends by raising the event through OnPropertyChanged.
                    RaisePropertyChangedEvent(nameof(LanguageShortAccronym), languageShortAccronym);
                }
            }
        }

        /// <summary>
        /// The order matters. InitializeComponent must run before GetCurrentLanguageTwoLetterCaps
        /// writes to a XAML element, and the window handle needed by the hook only exists after
        /// SourceInitialized.
        /// </summary>
        public MainWindow()
        {
            // This runs before the PropertyChanged handler is added below. A changed value
            // therefore goes through SetProperty, which throws MissingFieldException if the value
            // is null.
            LanguageShortAccronym = Utility.SetCurrentLanguage();

            InitializeComponent();

            StateChanged += new EventHandler(MainWindowStateChangeRaised);

            PropertyChanged += new PropertyChangedEventHandler(MainWindowPropertyChanged);
            
            // Shows the UI culture's two-letter code in upper case, for example "de" becomes "DE".
            GetCurrentLanguageTwoLetterCaps();
                        
            // DataContext is set here, so PerformStartupSetup's branch for a null DataContext does
            // not run when called from this constructor.
            DataContext = new CodeDeviceViewModel(new WpfDialogService(),new WpfDLGService(this));
                       
            PerformStartupSetup();

            // Called with testing left false, so the shared settings get Testing = false.
            GetCurrentSettings();
            
            // The hook is attached in SourceInitialized because the window handle does not exist
            // until then.
            SourceInitialized += new EventHandler(MainWindow_SourceInitialized);
        }

        internal static void MainWindowPropertyChanged(object? sender, PropertyChangedEventArgs? e)
        {/* Unused for now */
        }

        /// <summary>
        /// Passes the routed event args by reference to the main menu view model, which adds the
        /// context menu items.
        /// </summary>
        internal static void CreateNewEventDataContext(object sender, ref RoutedEventArgs e)
        {
            CodeDeviceViewModel.MainMenuViewModel.HandleAddingDataContextMenuItems(sender, ref e);
        }

        /// <summary>
        /// Returns true only for the menu item named "ComPortMenu". For the two option items it
        /// executes the matching command with the item's IsChecked value and returns false. A null
        /// menuItem throws ArgumentNullException.
        /// </summary>
        private static bool MenuItemIsSafeToRegister(string name, string resultName, MenuItem menuItem)
        {
            // Turns a null name into an empty string so that name.Equals below cannot throw.
            name = string.IsNullOrEmpty(name) ? string.Empty : name;

            // Check MenuItem for relevant UI events to be sent to MainMenuViewModel to hook
            if (menuItem == null)
            {
                throw new ArgumentNullException();
            }

            else if (name == "OptionsAutoChkCTFWUpdate")
            {/* event requires MainWindow ContextMenu to be clicked */
                ExecuteCommandItemBeingChecked(menuItem.IsChecked, MainMenuViewModel.OptionsAutomaticallySearchForFirmware);
            }
            else if (name == "OptionsBGDownloadCTFW")
            {/* event requires MainWindow ContextMenu to be clicked */
                ExecuteCommandItemBeingChecked(itemIsChecked: menuItem.IsChecked, MainMenuViewModel.OptionsBGDownloadCTFW);
            }

            // This is a separate check, so the two option items above still reach the return of
            // false.
            if (name.Equals("ComPortMenu"))
            {/* event requires MainWindow ContextMenu or ToolMenu to be clicked */
                return true;
            }

            return false;
        }

        /// <summary>
        /// Executes the command with a boxed true or false that matches the checked state.
        /// </summary>
        private static void ExecuteCommandItemBeingChecked(bool itemIsChecked, ICommand actionToExecute)
        {
            if (itemIsChecked)
            {
                actionToExecute.Execute(true);
                return;
            }

            actionToExecute.Execute(false);
        }

        /// <summary>
        /// Builds and returns "Name : Header", for example "ComPortMenu : COM Ports". Only for the
        /// COM port item does it also go on to create VCOM menu items.
        /// </summary>
        private static string GetRegisteredMenuItemInformation(object sender, MenuItem senderMenuItem, RoutedEventArgs e)
        {
            var menuItemName = senderMenuItem.Name;
            var result = $"{menuItemName} : {senderMenuItem.Header}";

            // The type check comes first, so the cast below is not null when
            // MenuItemIsSafeToRegister is called.
            if ((sender is MenuItem) && MenuItemIsSafeToRegister(menuItemName, result, sender as MenuItem))
            {
                CreatingComPortMenuItems(sender, e);
            }

            return result;
        }

        /// <summary>
        /// Continues only when the event has both a source and an original source.
        /// </summary>
        private static void CreatingComPortMenuItems(object sender, RoutedEventArgs e)
        {
            if ((e.Source != null) && e.OriginalSource != null)
            {
                CreateVcomDeviceFromMenuItem(sender, e);
            }
        }
        
        /// <summary>
        /// Returns true only when a matching saved device and a VCOM device were both found and
        /// _checkDeviceIsVCOM is not true. In that case the device collection has been rebuilt.
        /// </summary>
        private static bool CreateVcomDeviceFromMenuItem(object sender, RoutedEventArgs e)
        {
            if (sender is not MenuItem)
            {
                return false;
            }
            
            (sender as MenuItem).IsSubmenuOpen = true;

            object itemSelected = e.Source;
            CodeDevice? deviceWillbeSaved = null;
            CodeDevice? vcomDevice = null;

            // Copies the download view's current device into the singleton before the search,
            // which compares against it.
            CurrentDeviceSingleton.Single = CodeDeviceViewModel.DownloadViewModel.CurrentDevice;

            // The search runs only when the clicked source is a MenuItem and the sender's header
            // is exactly "COM Ports".
            if (itemSelected is MenuItem && (sender as MenuItem).Header.ToString().Equals("COM Ports"))
            {
                CheckForVcomSavedDevices(itemSelected, ref deviceWillbeSaved, ref vcomDevice);
            }

            if (deviceWillbeSaved != null && vcomDevice != null && _checkDeviceIsVCOM != true)
            {
                HandleMenuItemClickOnVcomDevice(itemSelected, vcomDevice);
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Clears the shared collection so it ends with two entries: the VCOM device under "VCOM "
        /// plus the model name, and the current device under its DeviceInfo. It then switches to
        /// multi-reader mode, resets the modem and refreshes the COM ports.
        /// </summary>
        private static void HandleMenuItemClickOnVcomDevice(object itemSelected, CodeDevice vcomDevice)
        {
            CodeDeviceFactory.GetDeviceCollection.Clear();

            CodeDeviceFactory.GetDeviceCollection.Add("VCOM " + CurrentDeviceSingleton.Single.ModelName, vcomDevice);
            CodeDeviceFactory.GetDeviceCollection.Add(CurrentDeviceSingleton.Single.DeviceInfo, CurrentDeviceSingleton.Single);

            CodeDeviceViewModel.SetMultiReaderMode();
            HardwareDetector hardwareDetector = new HardwareDetector();
            hardwareDetector.ResetModemFromVcomBulk();
            hardwareDetector.UpdateComPorts();

            // CheckForVcomSavedDevices disables the item when its header matched. After such a
            // click this branch therefore runs CreateResetFromVCOM.
            if (!(itemSelected as MenuItem).IsEnabled)
            {
                CreateResetFromVCOM(hardwareDetector);
            }
        }

        /// <summary>
        /// With no current device, it only fills the singleton from the first collection value and
        /// returns, leaving both outputs null. Otherwise, on a header match, it scans the
        /// collection. A device with the current DeviceName becomes deviceWillbeSaved and ends the
        /// scan, and the first device with an empty name seen before that becomes vcomDevice.
        /// Example: values [A (name ""), B (name "X")] with current name "X" give vcomDevice = A
        /// and deviceWillbeSaved = B. If B came before A, vcomDevice would stay null.
        /// </summary>
        private static void CheckForVcomSavedDevices(object itemSelected, ref CodeDevice? deviceWillbeSaved, ref CodeDevice? vcomDevice)
        {
            if (CurrentDeviceSingleton.Single == null)
            {
                if (CodeDeviceFactory.GetDeviceCollection.Count > 0)
                {
                    CurrentDeviceSingleton.Single = CodeDeviceFactory.GetDeviceCollection.Values.FirstOrDefault();
                }

                return;
            }

            if ((itemSelected as MenuItem).Header.Equals(("VCOM " + CurrentDeviceSingleton.Single.ModelName)))
            {
                (itemSelected as MenuItem).IsEnabled = false;

                foreach (var deviceCreated in CodeDeviceFactory.GetDeviceCollection.Values)
                {
                    if (CurrentDeviceSingleton.Single.DeviceName == deviceCreated.DeviceName)
                    {
                        deviceWillbeSaved = deviceCreated;
                        break;
                    }
                    else if (vcomDevice == null && string.IsNullOrEmpty(deviceCreated.DeviceName))
                    {
                        vcomDevice = deviceCreated;
                    }
                }
            }
        }

        /// <summary>
        /// Always enables the VCOM modem menu. It refreshes the COM ports a second time only when
        /// the collection holds exactly one entry and that entry is the current device.
        /// </summary>
        private static void CreateResetFromVCOM(HardwareDetector hardwareDetector)
        {
            ViewModelDomainLocator.MainMenuViewModel.EnableVcomModemMenu = true;

            if (!CodeDeviceFactory.GetDeviceCollection.Count.Equals(1) || !CodeDeviceFactory.GetDeviceCollection.ContainsValue(CurrentDeviceSingleton.Single))
            {
                return;
            }

            hardwareDetector.UpdateComPorts();
        }

        /// <summary>
        /// Replaces the singleton with an empty CodeDevice, switches the view to the image view
        /// model, enables file upload and runs its open-file-browser command with an empty
        /// argument.
        /// </summary>
        private static void SetImageViewCurrentMode(CodeDeviceViewModel dc)
        {
            var currentView = dc.CurrentViewModel;

            CurrentDeviceSingleton.Single = new CodeDevice();
            dc.CurrentViewModel = ViewModelDomainLocator.ImageViewModel;

            (dc.CurrentViewModel as ImageViewModel).FileUploadOpenIsEnabled = true;
            (dc.CurrentViewModel as ImageViewModel).OpenFileBrowserCommand.Execute("");
        }

        /// <summary>
        /// Does nothing when dc is null or when any device exists. Otherwise it assumes the current
        /// view is an ImageViewModel, which is the only case in which SetActiveModeToImageViewMode
        /// calls it.
        /// </summary>
        private static void CheckForCurrentImageViewModelAction(CodeDeviceViewModel dc)
        {
            if (dc == null)
            {
                return;
            }
            else if (CodeDeviceFactory.GetDeviceCollection.Count > 0)
            {
                return;
            }

            var imageViewCurrentNoDevices = (dc.CurrentViewModel as ImageViewModel);

            // Opens the file browser and clears the singleton only when upload was still disabled,
            // so repeated calls do not reopen it.
            if (!imageViewCurrentNoDevices.FileUploadOpenIsEnabled)
            {
                imageViewCurrentNoDevices.FileUploadOpenIsEnabled = true;

                (dc.CurrentViewModel as ImageViewModel).OpenFileBrowserCommand.Execute("");

                CurrentDeviceSingleton.Single = null;
            }
        }

        /// <summary>
        /// Returns true only for a MenuItem sender with non-null args, after handling that menu
        /// item. Otherwise, when the window itself is the sender and image upload is not enabled,
        /// it may switch views through CheckCurrentViewModelUse, and it returns false.
        /// </summary>
        private static bool CheckForUIControlClicked(object sender, RoutedEventArgs? e)
        {
            var menuRelatedToUI = (sender is MenuItem && e is not null);
            if (menuRelatedToUI)
            {
                var menuItem = sender as MenuItem;

                // Get information about current calling MenuItem
                GetRegisteredMenuItemInformation(sender, menuItem, e);

                return menuRelatedToUI;
            }

            if (sender is MainWindow && !ViewModelDomainLocator.ImageUploadViewModel.FileUploadOpenIsEnabled)
            {
                (sender as MainWindow).CheckCurrentViewModelUse();
            }

            return menuRelatedToUI;
        }

        /// <summary>
        /// Writes the UI culture's upper-case two-letter ISO code into the language display element
        /// and returns the same text.
        /// </summary>
        internal string GetCurrentLanguageTwoLetterCaps()
        {
            LanguageDisplayedSelected.Text = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToUpper();

            return LanguageDisplayedSelected.Text;
        }

        /// <summary>
        /// With subscribers present it raises PropertyChanged directly. Without them it goes
        /// through SetProperty on a throwaway local, which for LanguageShortAccronym ends in
        /// OnPropertyChanged attaching a handler and raising the event.
        /// </summary>
        internal void RaisePropertyChangedEvent(string propertyName, string valueToSet)
        {
            if (PropertyChanged != null)
            {
                // Invoke default mvvm style setting
                PropertyChangedEventArgs args = new PropertyChangedEventArgs(propertyName);

                PropertyChanged(this, args);
            }
            else
            {
                // Or use the OnPropertyChanged implementation call
                string thisToSet = string.Empty;
                SetProperty<string>(ref thisToSet, valueToSet, propertyName);
            }
        }

        /// <summary>
        /// Attaches MainWindowPropertyChanged when there are no subscribers, so the invocation
        /// below always has at least one handler.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged == null)
            {
                PropertyChanged += new PropertyChangedEventHandler(MainWindowPropertyChanged);
            }

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Shuts the application down once this window has closed, whatever the application's
        /// ShutdownMode is.
        /// </summary>
        protected override void OnClosed(EventArgs args)
        {
            base.OnClosed(args);

            Application.Current.Shutdown();
        }

        /// <summary>
        /// Throws MissingFieldException for a null value. For strings named LanguageShortAccronym
        /// it forwards to the expression overload, which raises the notification. Other names are
        /// only assigned.
        /// </summary>
        protected void SetProperty<TProperty>(ref TProperty field, TProperty value, string propertyName)
        {
            if (value == null)
            {
                throw new MissingFieldException("The value to be set in the property " + propertyName + " is missing");
            }

            field = value;

            if (typeof(TProperty) == typeof(System.String))
            {
                var fieldStr = field.ToString();
                var valueStr = value.ToString();

                if (propertyName != null && propertyName == "LanguageShortAccronym")
                {
                    // fieldStr is a local copy, so this second assignment does not touch the
                    // caller's field.
                    SetProperty<String>(ref fieldStr, valueStr, x => LanguageShortAccronym);
                }
            }
        }

        /// <summary>
        /// Assigns the field and compiles the expression on every call. For a string value it
        /// invokes the compiled lambda, which here only reads the property getter and so does not
        /// call the setter again. It then raises the change through the cached property name and
        /// returns the reduced body.
        /// </summary>
        protected System.Linq.Expressions.Expression SetProperty<TProperty>(ref TProperty field, TProperty value, Expression<Func<System.String, TProperty>> expression)
        {
            field = value;

            System.Linq.Expressions.Expression body = expression.Body.Reduce();

            var compiledExpression = expression.Compile();

            if (value is System.String)
            {
                compiledExpression.Invoke(value as System.String);
            }
            OnPropertyChanged(expression);

            return body;
        }

        /// <summary>
        /// Acts only when no DataContext exists yet. It then sets focus in the window's focus scope
        /// and installs a MainWindowViewModel with a new dialog service, shell and background
        /// worker.
        /// </summary>
        private void PerformStartupSetup()
        {
            // Wire up a single MainWindow shell to the domain view model
            if (DataContext == null)
            {
                // Obtain current main window attributes for changes possible to window properties when needed
                EnhancedFocusScope.SetFocusOnActiveElementInScope(this);

                var dialogService = new WpfDialogService(this, string.Empty);
                                                                         
                var windowViewModel = new MainWindowViewModel(new ModelStateToken(), dialogService, new View.Shell(), new System.ComponentModel.BackgroundWorker());
                DataContext = windowViewModel;
            }
        }

        /// <summary>
        /// The window handle exists from this point on. WndProc is hooked here so it sees messages
        /// before WPF handles them.
        /// </summary>
        private void MainWindow_SourceInitialized(object? sender, EventArgs e)
        {
            _windowHandle = new WindowInteropHelper(this).Handle;
            src = HwndSource.FromHwnd(_windowHandle);
            src.AddHook(new HwndSourceHook(this.WndProc));
            ClosedByXButtonOrAltF4 = false;
        }

        /// <summary>
        /// On the first call it creates the shared settings. On later calls it only overwrites
        /// ProjectName with the assembly's full name and updates Testing on the existing instance.
        /// </summary>
        private void GetCurrentSettings(bool testing = false)
        {
            if (_settings != null)
            {
                _settings.ProjectName = Assembly.GetExecutingAssembly().GetName().FullName;
                _settings.Testing = testing;                

                if (!Double.IsNaN(_settings.ImagePropertiesLeft) && _settings.ImagePropertiesLeft > 0)
                {
                    var top = _settings.ImagePropertiesLeft;
                }

                if (!Double.IsNaN(_settings.ImagePropertiesLeft) && _settings.ImagePropertiesLeft > 0)
                {
                    var left = _settings.ImagePropertiesLeft;
                }

                var centeredH = this.HorizontalContentAlignment;
                var centeredV = this.VerticalContentAlignment;
            }
            else
            {
                _settings = new CurrentSettings();
                _settings.ProjectName = Assembly.GetExecutingAssembly().GetName().FullName;
                _settings.Testing = testing;
            }
        }

        /// <summary>
        /// Switches to the image view only after every check passes. No image or file browser view
        /// model may report a current device view model, the current view must not be Advanced,
        /// Download or FileBrowserTab, and there must be no current device and no listed devices.
        /// In addition, the factory collection must be empty and the comm interface list must not
        /// be empty.
        /// </summary>
        private void CheckCurrentViewModelUse()
        {
            if ((DataContext != null) && DataContext is CodeDeviceViewModel)
            {
                if (GetActiveModesNotDownloadingMode() == true)
                {
                    return;
                }
                else if (CheckNonImageViewModelSetCurrent() == true)
                {
                    return;
                }

                var dataContext = DataContext as CodeDeviceViewModel;

                if (dataContext == null)
                {
                    return;
                }

                var codeDeviceViewModel = CodeDeviceFactory.GetDeviceCollection;

                if ((dataContext.CurrentDevice == null) && (dataContext.CodeDeviceList.Count == 0))
                {
                    if (codeDeviceViewModel.Count.Equals(0))
                    {
                        if (dataContext.CodeDeviceCommInterfaceList.Count.Equals(0))
                        {
                            return;
                        }

                        codeDeviceViewModel = CodeDeviceFactory.GetDeviceCollection;

                        if (codeDeviceViewModel.Count.Equals(0))
                        {
                            SetActiveModeToImageViewMode();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Enables image upload first. It then either starts the image view's file action, if that
        /// view is already current, or switches to the image view.
        /// </summary>
        private void SetActiveModeToImageViewMode()
        {
            var dc = DataContext as CodeDeviceViewModel;

            ViewModelDomainLocator.ImageUploadViewModel.FileUploadOpenIsEnabled = true;

            if (dc.CurrentViewModel is ImageViewModel)
            {
                CheckForCurrentImageViewModelAction(dc);
            }
            else
            {
                // set current to image viewmodel
                SetImageViewCurrentMode(dc);
            }
        }

        /// <summary>
        /// Returns true when either the image upload or the file browser view model reports a
        /// current code device view model.
        /// </summary>
        private bool GetActiveModesNotDownloadingMode()
        {
            var imageviewModel = ViewModelDomainLocator.ImageUploadViewModel.GetCurrentCodeDeviceViewModel();
            var fileBrowserModel = ViewModelDomainLocator.FileBrowserViewModel.GetCurrentCodeDeviceViewModel();
            
            if (imageviewModel != null || fileBrowserModel != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true whenever the current view is Advanced, Download or FileBrowserTab. It
        /// replaces that view with the image view only when there is no current device, no listed
        /// device and no comm interface.
        /// </summary>
        private bool CheckNonImageViewModelSetCurrent()
        {
            var dc = DataContext as CodeDeviceViewModel;

            if (dc.CurrentViewModel != null)
            {
                if ((dc.CurrentViewModel is AdvancedViewModel) ||
                    (dc.CurrentViewModel is DownloadViewModel) ||
                    (dc.CurrentViewModel is FileBrowserTabViewModel))
                {
                    dc.CurrentViewModel = ((dc.CurrentDevice == null) && (dc.CodeDeviceList.Count == 0) && (dc.CodeDeviceCommInterfaceList.Count == 0)) ?
                    ViewModelDomainLocator.ImageViewModel : dc.CurrentViewModel;

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Keeps the args so that later state handling can read which command ran.
        /// </summary>
        private void CommandBinding_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            lastExecutedRoutedEventArgs = e;

            if (e.RoutedEvent.Name == "MinimizeCommand")
            {
                PerformSystemWindowChangeWhenCommanded();
            }
        }

        /// <summary>
        /// Resolves the property name from the expression once per expression instance, then raises
        /// the notification by that name.
        /// </summary>
        private void OnPropertyChanged<TProperty>(Expression<Func<System.String, TProperty>> expression)
        {
            if (!expressionDictionary.ContainsKey(expression))
            {
                var name = TypeExtensions<string>.GetProperty(expression);
                expressionDictionary.Add(expression, name);
            }

            OnPropertyChanged(expressionDictionary[expression]);
        }

        /// <summary>
        /// Clears the stored command args. For the MinimizeWindow command while trueMinimize is
        /// false, it may switch the view through CheckForUIControlClicked with null args, which
        /// skips the menu path.
        /// </summary>
        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            lastExecutedRoutedEventArgs = null;

            if (((e.Command is RoutedCommand) && ((e.Command as RoutedCommand).Name == "MinimizeWindow")))
            {
                var currentView = Application.Current;

                e.CanExecute = trueMinimize;

                if (!trueMinimize)
                {
                    CheckForUIControlClicked(sender, null);
                }
                else
                {
                    var current = ViewModelDomainLocator.DefaultViewModel;
                }
            }

            // This final assignment sets CanExecute to true for every command that reaches this
            // handler.
            e.CanExecute = true;
        }

        /// <summary>
        /// Setting trueMinimize makes the Minimized branch of the StateChanged handler only record
        /// the state.
        /// </summary>
        private void CommandBinding_Executed_Minimize(object sender, ExecutedRoutedEventArgs e)
        {
            lastExecutedRoutedEventArgs = e;
            trueMinimize = true;
            PerformSystemWindowChangeWhenCommanded();
        }

        /// <summary>
        /// Clears trueMinimize so that a later minimize not issued by this command goes through
        /// HandleDiffWindowStatesWhenMinimized.
        /// </summary>
        private void CommandBinding_Executed_Maximize(object sender, ExecutedRoutedEventArgs e)
        {
            lastExecutedRoutedEventArgs = e;
            trueMinimize = false;
            PerformSystemWindowChangeWhenCommanded();
        }

        private void CommandBinding_Executed_Restore(object sender, ExecutedRoutedEventArgs e)
        {
            lastExecutedRoutedEventArgs = e;
            trueMinimize = false;
            PerformSystemWindowChangeWhenCommanded();
        }
        
        /// <summary>
        /// Window_Closing runs first with null args, then CloseWindow closes the window, which runs
        /// it again from the Closing event.
        /// </summary>
        private void CommandBinding_Executed_Close(object sender, ExecutedRoutedEventArgs e)
        {
            // Marks the command handled even when the close is blocked.
            e.Handled = true;
            if (WaitForExistingFWU)
            {
                return;
            }

            Window_Closing(sender, null);

            SystemCommands.CloseWindow(this);
        }

        /// <summary>
        /// Maximized sets an 8-pixel border, shows Restore and hides Maximize. Normal sets no
        /// border and does the opposite. Both record the state. Minimized is passed on together
        /// with the name of the last command.
        /// </summary>
        private void MainWindowStateChangeRaised(object? sender, EventArgs e)
        {
            var lastUsedTemp = lastExecutedRoutedEventArgs;
            string commandUsed = string.Empty;

            if ((lastUsedTemp != null) && (lastUsedTemp.Command is RoutedCommand))
            {
                commandUsed = (lastUsedTemp.Command as RoutedCommand).Name;
            }
            if (this.WindowState == WindowState.Maximized)
            {
                SetWindowPropertiesNormalOrMaximized(8, /* Border Thickness */ Visibility.Visible, Visibility.Collapsed);
                lastWindowState = this.WindowState;
            }
            else if (this.WindowState == WindowState.Normal)
            {
                SetWindowPropertiesNormalOrMaximized(0, /* Border Thickness */ Visibility.Collapsed, Visibility.Visible);
                lastWindowState = this.WindowState;
            }
            else if (this.WindowState == WindowState.Minimized)
            {
                SetWindowStateMinizedWhenCommanded(commandUsed, lastUsedTemp);
            }
        }

        private void SetWindowPropertiesNormalOrMaximized(int borderThickness, Visibility restoreBtnVsblty, Visibility maximizeBtnVsblty)
        {
            this.MainWindowBorder.BorderThickness = new System.Windows.Thickness(borderThickness);
            RestoreButton.Visibility = restoreBtnVsblty;
            MaximizeButton.Visibility = maximizeBtnVsblty;
        }

        /// <summary>
        /// A minimize that came from the MinimizeWindow command or after trueMinimize was set only
        /// records the state. Any other minimize switches state through
        /// HandleDiffWindowStatesWhenMinimized.
        /// </summary>
        private void SetWindowStateMinizedWhenCommanded(string commandUsed, ExecutedRoutedEventArgs lastUsed)
        {
            if ((commandUsed == "MinimizeWindow") || (trueMinimize == true))
            {
                lastWindowState = this.WindowState;
                return;
            }
            else
            {
                HandleDiffWindowStatesWhenMinimized();
            }
        }

        /// <summary>
        /// Each change of WindowState here raises StateChanged again, which re-enters
        /// MainWindowStateChangeRaised with the new state.
        /// </summary>
        private void HandleDiffWindowStatesWhenMinimized()
        {
            switch (lastWindowState)
            {
                case WindowState.Maximized:

                    // Starting from 1, the first pass makes the counter 2, which is even, so the
                    // window goes to Normal. The next pass makes it 3, which is odd, and resets it
                    // to 0.
                    counterMaximizedWhenMinimized++;

                    if (counterMaximizedWhenMinimized % 2 == 0)
                    {
                        this.WindowState = WindowState.Normal;
                        lastWindowState = WindowState.Maximized;
                    }
                    else
                    {
                        counterMaximizedWhenMinimized = 0;
                    }
                    break;

                case WindowState.Minimized:

                    // This branch never resets the counter, so only every second pass switches the
                    // window to Normal.
                    counterRestoredWhenMinimized++;

                    if (counterRestoredWhenMinimized % 2 == 0)
                    {
                        this.WindowState = WindowState.Normal;
                        lastWindowState = WindowState.Maximized;
                    }
                    break;

                case WindowState.Normal:

                    // Starting from 1, the first pass makes the counter 2 and maximizes the
                    // window. The next pass makes it 3 and resets it to 0.
                    counterRestoredWhenMinimized++;

                    if (counterRestoredWhenMinimized % 2 == 0)
                    {
                        this.WindowState = WindowState.Maximized;
                        lastWindowState = WindowState.Normal;
                    }
                    else
                    {
                        counterRestoredWhenMinimized = 0;
                    }
                    break;

                default:
                    lastWindowState = counterRestoredWhenMinimized % 2 != 0 ? lastWindowState = WindowState.Maximized : WindowState.Normal;
                    break;

            }
        }

        /// <summary>
        /// Maps the stored command name to the matching system window call and returns that name.
        /// It returns an empty string when no routed command is stored.
        /// </summary>
        private string PerformSystemWindowChangeWhenCommanded()
        {
            var lastCommandUsed = string.Empty;

            if ((lastExecutedRoutedEventArgs != null) && (lastExecutedRoutedEventArgs.Command is RoutedCommand))
            {
                lastCommandUsed = (lastExecutedRoutedEventArgs.Command as RoutedCommand).Name;
                if (lastCommandUsed == "MinimizeWindow")
                {
                    SystemCommands.MinimizeWindow(this);
                }
                else if (lastCommandUsed == "MaximizeWindow")
                {
                    SystemCommands.MaximizeWindow(this);
                }
                else if (lastCommandUsed == "RestoreWindow")
                {
                    SystemCommands.RestoreWindow(this);
                }
            }

            return lastCommandUsed;
        }

        /// <summary>
        /// Looks up the storyboard by resource key. A "Show" key swaps the buttons right away. A
        /// "Hide" key swaps them when the animation completes, and each such call adds another
        /// Completed handler.
        /// </summary>
        private void ShowHideMenu(string Storyboard, Button btnHide, Button btnShow, StackPanel pnl)
        {
            Storyboard sb = this.Resources[Storyboard] as Storyboard;

            if (Storyboard.Contains("Show"))
            {
                btnHide.Visibility = Visibility.Visible;
                btnShow.Visibility = Visibility.Hidden;
            }
            else if (Storyboard.Contains("Hide"))
            {
                sb.Completed += (object o, EventArgs s) => {
                    btnHide.Visibility = Visibility.Hidden;
                    btnShow.Visibility = Visibility.Visible;
                };
            }
            sb.Begin(pnl);
        }

        private void BtnLeftMenuHide_Click(object sender, RoutedEventArgs e)
        {
            ShowHideMenu("sbHideLeftMenu", btnLeftMenuHide, btnLeftMenuShow, pnlLeftMenu);
        }

        private void BtnLeftMenuShow_Click(object sender, RoutedEventArgs e)
        {
            ShowHideMenu("sbShowLeftMenu", btnLeftMenuHide, btnLeftMenuShow, pnlLeftMenu);
        }

        /// <summary>
        /// Registers both custom message ids the first time it runs. It answers the autoplay query
        /// message itself. For a system close command it flags the close and runs the close cleanup
        /// unless a firmware wait is active. It does not set handled, so normal processing of the
        /// message continues.
        /// </summary>
        private IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (queryCancelAutoPlay == 0)
            {
                queryCancelAutoPlay = RegisterWindowMessage("QueryCancelAutoPlay");
            }

            if (queryExitWindow == 0)
            {
                queryExitWindow = RegisterWindowMessage("CloseWindow");
            }

            if (msg == queryCancelAutoPlay)
            {
                // Sets window data at index 0 to 0, then clears the id so that the next message
                // registers it again.
                SetWindowLong(hWnd, 0, 0);
                queryCancelAutoPlay = 0;
                return new IntPtr(0);
            }

            if ((msg == WM_SYSCOMMAND) && (wParam.ToInt32() == SC_CLOSE))
            {
                ClosedByXButtonOrAltF4 = true;
                if (!WaitForExistingFWU)
                {
                    Window_Closing(this, null);
                }
            }

            return new IntPtr(msg);
        }

        /// <summary>
        /// A non-null e comes from the Closing event: while WaitForExistingFWU is true the close is
        /// cancelled and nothing else runs. Callers inside this class pass null, which skips that
        /// check. The application then shuts down when the window has closed (OnClosed), and its
        /// Exit handler writes the log and restarts it when RestartManager.WantsRestart is set.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (e != null)
            {
                e.Cancel = _stopExiting; // TRUE OR FALSE after FWU indication complete
                if (_stopExiting == true) return;
            }

            // A new delegate for the same instance and method compares equal to the one that was
            // added, so RemoveHook can find the hook.
            IntPtr windowHandle = new WindowInteropHelper(this).Handle;
            if (windowHandle != IntPtr.Zero)
            {
                HwndSource.FromHwnd(windowHandle).RemoveHook(new HwndSourceHook(this.WndProc));
            }

            // Cached files are deleted only when the application is in explicit-shutdown mode.
            if (Application.Current.ShutdownMode == ShutdownMode.OnExplicitShutdown)
            {
                DeleteAppFolderContents();
            }
        }

        /// <summary>
        /// Deletes every entry in the application's roaming AppData folder. It deletes only .bmp,
        /// .pgm and .jpg files in the matching folder under Local, which is found through the
        /// parent of roaming AppData. In the temp folder it deletes those image types only when the
        /// name contains "temp" or is exactly 40 characters long. The first failure stops all
        /// remaining deletions.
        /// </summary>
        private void DeleteAppFolderContents()
        {
            string folderPath = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            folderPath += "\\CortexTools3";

            string folderPath2 = Path.GetDirectoryName(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData))
                + "\\Local\\CortexTools3";

            string fileCurrent = string.Empty;

            try
            {
                if (Directory.Exists(folderPath))
                {
                    var appDataFiles = Directory.GetFileSystemEntries(folderPath);

                    foreach (var item in appDataFiles)
                    {
                        fileCurrent = item;
                        File.Delete(item);
                    }
                }
                if (Directory.Exists(folderPath2))
                {
                    var appDataFiles = Directory.GetFileSystemEntries(folderPath2);

                    foreach (var item in appDataFiles)
                    {
                        if (Path.HasExtension(item))
                        {
                            // Matches by substring, so any extension containing "bmp", "pgm" or
                            // "jpg" qualifies.
                            if (Path.GetExtension(item).Contains("bmp") || Path.GetExtension(item).Contains("pgm") ||
                                Path.GetExtension(item).Contains("jpg"))
                            {
                                fileCurrent = item;
                                File.Delete(item);
                                continue;
                            }
                        }
                    }
                }

                // tempFile will remove all temporary app file attempts for images and settings
                folderPath = Path.GetTempPath();

                if (!Directory.Exists(folderPath))
                {
                    return;
                }

                var tempFiles = Directory.GetFileSystemEntries(folderPath);

                foreach (var item in tempFiles)
                {
                    if (Path.HasExtension(item))
                    {
                        if (Path.GetExtension(item).Contains("bmp") || Path.GetExtension(item).Contains("pgm") ||
                            Path.GetExtension(item).Contains("jpg"))
                        {
                            if ((Path.GetFileName(item).Contains("temp")) || (Path.GetFileName(item).Length == 40))
                            {
                                fileCurrent = item;
                                File.Delete(item);
                                continue;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The recovery runs only when the exception message names the file that was being
                // deleted. It copies that file to a new temp file, opens and closes it for
                // writing, and tries the delete once more, ignoring any further failure.
                if (ex.Message.Contains(fileCurrent))
                {
                    if (File.Exists(fileCurrent))
                    {
                        try
                        {
                            var temp = Path.GetTempFileName();
                            File.Copy(fileCurrent, temp, true);

                            using (FileStream fileStream = File.OpenWrite(fileCurrent))
                            {
                                fileStream.Position = 0;
                                fileStream.Close();
                            }

                            File.Delete(fileCurrent);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Enables the button's own context menu and opens it just below the button.
        /// </summary>
        private void LanguageMenu_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                (sender as Button).ContextMenu.IsEnabled = true;
                (sender as Button).ContextMenu.PlacementTarget = sender as Button;
                (sender as Button).ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                (sender as Button).ContextMenu.IsOpen = true;
            }
        }

        /*
        * BEGIN CALLS FOR ALL MENU appSettings ITEMS 
        */
        private void MainMenuItemCommand_Click(object sender, RoutedEventArgs e)
        {
            // RaiseEvent used to notify SettingsMenuViewModel and it's ViewModelBase hook setup 
            RoutedEventArgs args = new RoutedEventArgs(MainMenuViewModel.ClickEvent);
            // The window raises the click event before any checks, so the settings view model is
            // notified even for senders that are not menu items.
            RaiseEvent(args);

            // Only a MenuItem sender with event args gets past this point.
            if (!CheckForUIControlClicked(sender, e))
            {
                return;
            }

            MainMenuViewModel_AddMenuItems(sender, e);
        }

        private void MainMenuViewModel_AddMenuItems(object sender, RoutedEventArgs e)
        {
            // The main menu view model handles the change first. The window's context menu is
            // updated only afterwards, and only for MenuItem senders.
            CodeDeviceViewModel.MainMenuViewModel.ExecuteChangedHandler(sender, e);

            if (sender is MenuItem)
            {
                if (ContextMenu is null)
                {
                    // Creates the window's context menu on first use, with the clicked menu item
                    // as its DataContext.
                    ContextMenu = new ContextMenu();
                    (ContextMenu as ContextMenu).DataContext = (MenuItem)(sender as MenuItem);
                }

                if ((ContextMenu is not null) && (ContextMenu.Items is not null))
                {
                    ContextMenu.DataContext = sender;

                    CreateNewEventDataContext(sender, ref e);
                }

                // Marking the event handled stops the Click from bubbling on to parent menu items.
                e.Handled = true;
            }
        }

        private void HelpAboutMenu_Click(object sender, RoutedEventArgs e)
        {
            // Shows the About dialog modally, owned by this window, so this window is blocked
            // until it closes.
            new AboutWindow { Owner = this }.ShowDialog();
        }

        private void MainListBoxMulti_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stores the number of selected devices. With at most one selected, the selected
            // CodeDevice is marked as selected.
            CodeDeviceViewModel.DownloadViewModel.MultiSelectedDeviceCount = MainListBoxMulti.SelectedItems.Count;

            if ((CodeDeviceViewModel.DownloadViewModel.MultiSelectedDeviceCount >= 0)
                && (CodeDeviceViewModel.DownloadViewModel.MultiSelectedDeviceCount <= 1))
            {
                if ((sender is ListBox) && ((sender as ListBox).SelectedItem != null)
                    && (MainListBoxMulti.SelectedItem is CodeDevice))
                {
                    (MainListBoxMulti.SelectedItem as CodeDevice).IsSelected = true;

                    var selectedDeviceComm = (MainListBoxMulti.SelectedItem as CodeDevice).ActualCommMode;
                }
            }
        }

        private void Window_Closed(object? sender, EventArgs e)
        {/* Usually not called unless during AUTO INIT ShutDown */
        }
    }
}
