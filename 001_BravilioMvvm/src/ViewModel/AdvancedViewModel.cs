/*
 * Drives the Advanced (terminal) tab of a WPF MVVM app: it turns button and text commands bound to
 * AdvanceTabCommand into device commands sent through the current CodeDevice, and exposes bindable
 * state for the terminal view. Outgoing commands pass through ADV_SendCommand, which applies the
 * device-lock rules, records analytics and adds new commands to the tool menu's most-recently-used
 * list. Incoming text reaches the view through OnDataEventNotify, which replaces
 * ADV_TerminalDataArgs with a fresh snapshot of the display settings. Device changes arrive
 * through the CodeDeviceViewModel selection event, which updates CurrentDevice and makes the view
 * re-query the set-time button visibility. Several view actions, such as clear and copy, are
 * signalled by writing keyword strings into ADV_TerminalTabCMDs.
 */
using AnalyticsHelper;
using Bravilio.Mvvm.Domain;
using Bravilio.Mvvm.VMDomain;
using Bravilio.Mvvm.Services;
using ResourceLibrary.Brand.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ResourceLibrary.LocalResources;

namespace Bravilio.Mvvm.ViewModel
{
	public class AdvancedViewModel : ViewModelBase<AdvancedViewModel>
	{
		private CodeDeviceViewModel             CodeDeviceVM;
		private ToolMenuViewModel               ToolMenuVM;
		/// <summary>
		/// Replaced whenever the selection event fires; almost every command path returns early or
		/// takes a fallback branch when it is null.
		/// </summary>
		private CodeDevice                      CurrentDevice;
		private ImageProcessingService          imageService;
		/// <summary>
		/// Cleared directly by the ADV_TerminalCommand setter without a change notification, so the
		/// view only sees the new value on the next notification for this property.
		/// </summary>
		private bool                            _ADV_TerminalCommandGotFocus;
		private CharacterDisplay                _ADV_CharacterDisplay;
		private WpfDialogService                wpfDialogService = new WpfDialogService();
		/// <summary>
		/// Backing field shared by ADV_SearchText and ADV_SearchRichText.
		/// </summary>
		private string                          _ADV_SearchText = string.Empty;
		private string                          resultFromClientHelper = string.Empty;
		private TerminalDataArgs                _ADV_TerminalDataArgs = new TerminalDataArgs();
		private ItemCollection                  _CharacterDisplayCollection;
		/// <summary>
		/// Carries keyword requests for the view, such as "ClearDisplay" and "Copy", rather than
		/// device data.
		/// </summary>
		private string                          _ADV_TerminalTabCMDs = "";
		private string                          _ADV_TerminalCommand = string.Empty;
		private bool                            _ADV_ShowSearch;
		private bool                            _ADV_ShowASCII;
		/// <summary>
		/// Starts true, matching the TerminalDataArgs default.
		/// </summary>
		private bool                            _formattingXMLMessages = true;
		private bool                            _realTimeClockSelected;
		private bool                            _ADV_RTUpdateStatus = true;
		private bool                            _ADV_RTIsReadOnly;

		public ICommand AdvanceTabCommand { get; private set; }

		/// <summary>
		/// Wires this tab to the shared device view model: takes its current device, subscribes to
		/// selection and colleague events, and binds the command list to the tool menu's MRU items
		/// when they exist, else to an empty list.
		/// </summary>
		public AdvancedViewModel(CodeDeviceViewModel codeDeviceViewModel, WpfDialogService dialogService)
		{
			CodeDeviceVM                = codeDeviceViewModel;
			ToolMenuVM                  = CodeDeviceViewModel.ToolMenuViewModel;
			CurrentDevice               = codeDeviceViewModel.CurrentDevice;
			wpfDialogService.Title      = MainWindowRes.AdvancedTab;
			CodeDeviceVM.DeviceSelectionPropertyChanged +=  DeviceSelectionChanged;
			CodeDeviceVM.OnColleagueEvent               +=  CodeDeviceVM_OnColleagueEvent;
			ADV_TerminalCommandList                     =   new System.Collections.ObjectModel.ObservableCollection<string>();
			if (ToolMenuVM._mruTerminalCommand.Items != null)
			{
				ADV_TerminalCommandList = ToolMenuVM._mruTerminalCommand.Items;
			}

			// Every tab button funnels its parameter string into AdvanceTabSendCommands.
			AdvanceTabCommand = new RelayCommand<string>((param) => AdvanceTabSendCommands(param));

		}

		/// <summary>
		/// Shows messages raised by other colleagues, ignoring events this instance sent, and only
		/// while a device is selected.
		/// </summary>
		private void CodeDeviceVM_OnColleagueEvent(object sender, CodeDeviceViewModel.ColleagueDataArgs e)
		{
			if (e.Sender != this)
			{
				if (CurrentDevice == null)
				{
					return;
				}

				wpfDialogService.Show(e.Message);
			}
		}

		/// <summary>
		/// A sender that is not a CodeDevice leaves CurrentDevice null, which makes
		/// ADV_RTIsReadOnly false and the set-time button hidden.
		/// </summary>
		private void DeviceSelectionChanged(object sender, PropertyChangedEventArgs e)
		{
			CurrentDevice           = sender as CodeDevice;
			// True only for a selected device whose type is not UsbKeyboard.
			ADV_RTIsReadOnly        = CurrentDevice != null && (CurrentDevice.DeviceType != CommunicationMode.UsbKeyboard && CurrentDevice.DeviceType != CommunicationMode.UsbKeyboard);
			// The visibility getter talks to the device, so raising this makes the view trigger a
			// fresh clock query.
			OnPropertyChanged
			(nameof(SetTimeButtonVisibility));
		}
		public ItemCollection CharacterDisplayCollection
		{
			get => _CharacterDisplayCollection;
			set => _CharacterDisplayCollection = value;
		}

		/// <summary>
		/// Records analytics and stores only on a real change, but raises a notification on every
		/// assignment.
		/// </summary>
		public CharacterDisplay ADV_CharacterDisplay
		{
			get => _ADV_CharacterDisplay;
			set
			{
				if (value != _ADV_CharacterDisplay)
				{
					AnalyticsHelper.AnalyticsHelper.TrackEvent("Advanced", "Character Display", value.ToString());
					_ADV_CharacterDisplay   =   value;
				}

				OnPropertyChanged(nameof(ADV_CharacterDisplay));
			}
		}

        /// <summary>
        /// Only affects future messages; OnDataEventNotify copies this flag into each new
        /// TerminalDataArgs.
        /// </summary>
        public bool IsXMLFormattingMsgsEnabled
        {
            get => _formattingXMLMessages;
            set
            {
                if (_formattingXMLMessages != value)
                {
                    AnalyticsHelper.AnalyticsHelper.TrackEvent("Advanced", "Show as XML", value.ToString());
                    _formattingXMLMessages = value;
                    OnPropertyChanged(nameof(IsXMLFormattingMsgsEnabled));
                }
            }
        }

        public bool ADV_RTUpdateStatus
        {
            get => _ADV_RTUpdateStatus;
            set
            {
                if (_ADV_RTUpdateStatus != value)
                {
                    _ADV_RTUpdateStatus = value;
                    OnPropertyChanged(nameof(ADV_RTUpdateStatus));
                }
            }
        }

        public bool ADV_RTIsReadOnly
        {
            get => _ADV_RTIsReadOnly;
            set
            {
                if (_ADV_RTIsReadOnly != value)
                {
                    _ADV_RTIsReadOnly = value;
                    OnPropertyChanged(nameof(ADV_RTIsReadOnly));
                }
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<string> ADV_TerminalCommandList { get; private set; }

        /// <summary>
        /// Always notifies, even when the same text is assigned again.
        /// </summary>
        public string ReadersDMTextOutput
        {
            get => resultFromClientHelper;
            set
            {
                resultFromClientHelper = value;
                OnPropertyChanged(nameof(ReadersDMTextOutput));
            }
        }

        /// <summary>
        /// Typing a new command clears the stored focus flag so a later send can set it again.
        /// </summary>
        public string ADV_TerminalCommand
        {
            get => _ADV_TerminalCommand;
            set
            {
                if (value != _ADV_TerminalCommand)
                {
                    _ADV_TerminalCommand                        = value;
                    _ADV_TerminalCommandGotFocus                = false;
                    OnPropertyChanged(nameof(ADV_TerminalCommand));
                }
            }
        }

        /// <summary>
        /// Alias over the same backing field; routing through ADV_TerminalCommand raises both
        /// notifications.
        /// </summary>
        public string ADV_TerminalCommandText
        {
            get => _ADV_TerminalCommand;
            set
            {
                if (value != _ADV_TerminalCommand)
                {
                   ADV_TerminalCommand = value;
                   OnPropertyChanged(nameof(ADV_TerminalCommandText));
                }
            }
        }

        public string ADV_TerminalTabCMDs
        {
            get => _ADV_TerminalTabCMDs;
            // Re-assigning the current value first assigns an empty string through this setter, so
            // listeners see two notifications and a repeated keyword such as "Copy" still
            // registers as a change.
            set
            {
                if (value == _ADV_TerminalTabCMDs)
                {
                    ADV_TerminalTabCMDs = string.Empty;
                }

                _ADV_TerminalTabCMDs = value;
                OnPropertyChanged(nameof(ADV_TerminalTabCMDs));
            }
        }

        public Boolean ADV_ShowSearch
        {
            get => _ADV_ShowSearch;
            set
            {
                if (value != _ADV_ShowSearch)
                {
                    _ADV_ShowSearch = value;
                    OnPropertyChanged(nameof(ADV_ShowSearch));
                }
            }
        }

        public bool ADV_ShowASCII
        {
            get => _ADV_ShowASCII;
            set
            {
                if (value != _ADV_ShowASCII)
                {
                    AnalyticsHelper.AnalyticsHelper.TrackEvent("Advanced", "Show ASCII", value.ToString());
                    _ADV_ShowASCII = value;
                    OnPropertyChanged(nameof(ADV_ShowASCII));
                }
            }
        }

        /// <summary>
        /// The setter stores nothing; any assignment only tells the view to re-read the search text
        /// held in _ADV_SearchText.
        /// </summary>
        public String ADV_SearchRichText
        {
            get => _ADV_SearchText;
            set => OnPropertyChanged(nameof(ADV_SearchRichText));
        }

        public String ADV_SearchText
        {
            get => _ADV_SearchText;
            set
            {
                if (value != _ADV_SearchText)
                {
                    _ADV_SearchText = value;
                    OnPropertyChanged(nameof(ADV_SearchText));
                    OnPropertyChanged(nameof(ADV_SearchRichText));
                }
            }
        }

        /// <summary>
        /// TerminalDataArgs has no equality operator, so the comparison is by reference and each
        /// new instance from OnDataEventNotify always notifies.
        /// </summary>
        public TerminalDataArgs ADV_TerminalDataArgs
        {
            get => _ADV_TerminalDataArgs;
            set
            {
                if (value != _ADV_TerminalDataArgs)
                {
                    _ADV_TerminalDataArgs = value;
                    OnPropertyChanged(nameof(ADV_TerminalDataArgs));
                }
            }
        }

        public bool IsDeveloperModeEnabled { get; set; }

        /// <summary>
        /// While developer mode is on the stored value never changes, yet every assignment still
        /// raises a notification.
        /// </summary>
        public bool ADV_TerminalCommandGotFocus
        {
            get
            {
                return _ADV_TerminalCommandGotFocus;
            }

            set
            {
                if (value != _ADV_TerminalCommandGotFocus)
                {
                    if (!IsDeveloperModeEnabled)
                    {
                        _ADV_TerminalCommandGotFocus = value;
                    }
                }

                OnPropertyChanged(nameof(ADV_TerminalCommandGotFocus));
            }
        }

        /// <summary>
        /// Queries the device on every read: for an RTC-capable device it sends CKDTGDT, blocks the
        /// calling thread for one second, then shows the button only if the reply buffer is
        /// non-empty and contains neither INVAL nor NOTSUPP.
        /// </summary>
        public Visibility SetTimeButtonVisibility
        {
            get
            {
                try
                {
                    if (CurrentDevice == null)
                    {
                        return Visibility.Hidden;
                    }

                    if (CurrentDevice.IsRTC)
                    {
                        CurrentDevice.TerminalSendData("CKDTGDT");
                        System.Threading.Thread.Sleep(1000);

                        if (CurrentDevice.LastSentBuffer == String.Empty)
                        {
                            _realTimeClockSelected = false;
                            return Visibility.Hidden;
                        }

                        _realTimeClockSelected  = !CurrentDevice.LastSentBuffer.Contains("INVAL") && !(CurrentDevice.LastSentBuffer.Contains("NOTSUPP"));
                        return BoolToVisHelper(_realTimeClockSelected);
                    }

                    // Devices without RTC always hide the button.
                    _realTimeClockSelected  = false;
                    return BoolToVisHelper(_realTimeClockSelected);
                }
                catch(Exception)
                {
                    _realTimeClockSelected  = false;
                    return BoolToVisHelper(_realTimeClockSelected);
                }
            }
        }

        /// <summary>
        /// Shared by every instance; OnDataEventNotify waits on it for at most 20 ms before
        /// publishing a message.
        /// </summary>
        public static System.Threading.AutoResetEvent autoEventTerminalMSG = new AutoResetEvent(false);

        internal static void AdvancedTabSendMessage(TerminalDataArgs param)
        {
            var buffer = param.Data;
        }

        internal static void AdvancedTabSendMessage(string param)
        {
        }

        /// <summary>
        /// Assigning the rich-text property only raises its notification; the text itself is
        /// already in the shared field.
        /// </summary>
        private void TerminalSearchText()
        {
            ADV_SearchRichText  = ADV_SearchText;
        }

        /// <summary>
        /// Appends a newline to the current args in place, then publishes a newline as a new
        /// terminal message.
        /// </summary>
        private void TerminalAddNewLine()
        {
            ADV_TerminalDataArgs.Data += Environment.NewLine;
            OnDataEventNotify(Environment.NewLine);
        }

        /// <summary>
        /// Sends CKDTPDT with the local time quoted in yyyy-MM-dd HH:mm:ss form, then CKDTGDT to
        /// read the clock back; only CodeDeviceException is swallowed.
        /// </summary>
        public void SetReaderTime()
        {
            try
            {
                string DOMSet = "CKDTPDT\"" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\"";
                CurrentDevice.TerminalSendData(DOMSet);
                CurrentDevice.TerminalSendData("CKDTGDT");
            }
            catch (CodeDevice.CodeDeviceException)
            {
            }
        }

        /// <summary>
        /// Fixed device commands sent by the tab buttons; the A271 forms are used for base
        /// stations.
        /// </summary>
        public class AdvancedTabCMDs
        {
            public const string FactoryDefaults = "CFR";
            public const string Save            = "CFS";
            public const string Reboot          = "RDCMXRB1";
            public const string RebootA271      = "BTBRXRB";
            public const string FactoryDefaultsA271 = "BTBRXCM[CFR]";
        }

        /// <summary>
        /// Keyword values matching the literals written to ADV_TerminalTabCMDs in
        /// AdvanceTabSendCommands.
        /// </summary>
        public class TerminalDataCMDs
        {
            public const string None            = "";
            public const string ClearDisplay    = "ClearDisplay";
            public const string Copy            = "Copy";
            public const string LineFeed        = "LN";
        }

        /// <summary>
        /// Snapshot passed to the view for one terminal message, together with the display settings
        /// in effect when it arrived.
        /// </summary>
        public class TerminalDataArgs
        {
            public string           Data;
            public bool             IsXMLFormattingMsgsEnabled;
            public CharacterDisplay ADV_CharacterDisplay;

            /// <summary>
            /// Defaults are empty data, XML formatting on and Hex display.
            /// </summary>
            public TerminalDataArgs()
            {
                Data                        = string.Empty;
                IsXMLFormattingMsgsEnabled  = true;
                ADV_CharacterDisplay        = CharacterDisplay.Hex;
            }
        }

        /// <summary>
        /// The view model's own field starts at Printable (the zero value), while a new
        /// TerminalDataArgs starts at Hex.
        /// </summary>
        public enum CharacterDisplay
        {
            Printable,
            Hex,
            NonPrintable
        };

        /// <summary>
        /// Writes the clipboard's current text, not the terminal buffer, to the chosen file; a
        /// cancelled dialog writes nothing and write errors are ignored.
        /// </summary>
        public void Save()
        {
            var saveDialogService   = new WpfDialogService();
            var saveFilePath        = saveDialogService.ShowSaveFileDialog("Text File (.txt)|*.txt|XML File (.xml)|*.xml|All Files(*.*)|*.*", "Save Terminal Data", false);
            if (!string.IsNullOrEmpty(saveFilePath))
            {
                AnalyticsHelper.AnalyticsHelper.TrackEvent("Advanced", "Button", "Save");

                try
                {
                    using (System.IO.StreamWriter file = new System.IO.StreamWriter(saveFilePath))
                    {
                        file.Write(Clipboard.GetText());
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Refreshes the command list from the MRU items when there are any, then either creates an
        /// image service for a reader whose Progress is not 100, or, for any other selected device,
        /// resets it to the Terminal action with zero progress and empty status.
        /// </summary>
        public void InitializeServices()
        {
            if (ToolMenuVM._mruTerminalCommand.Items.Any())
            {
                ADV_TerminalCommandList = ToolMenuVM._mruTerminalCommand.Items;
            }

            if (CurrentDevice != null && CurrentDevice.Progress != 100 && CurrentDevice.IsReader)
            {
                imageService    = new ImageProcessingService(CurrentDevice);
            }
            else
            {
                if (CurrentDevice != null)
                {
                    CodeDeviceVM.CDCurrentAction        = CodeDeviceViewModel.CurrentAction.Terminal;
                    CodeDeviceVM.UploadingImageExactMoment = false;
                    CurrentDevice.Progress              = 0;
                    CurrentDevice.Status                = string.Empty;
                }
            }
        }

        /// <summary>
        /// XML formatting is applied only when the option is on and the buffer starts with '&lt;';
        /// for example "OK" is shown unformatted even with the option on.
        /// </summary>
        public void OnDataEventNotify(string buffer)
        {
            bool isXML  = buffer.StartsWith("<");     //Check if this is a XML message
            autoEventTerminalMSG.WaitOne(20);
            ADV_RTUpdateStatus          = false;
            // A new instance is built each time so the setter's reference check always raises the
            // change.
            ADV_TerminalDataArgs        = new TerminalDataArgs() { ADV_CharacterDisplay = ADV_CharacterDisplay, Data = buffer, IsXMLFormattingMsgsEnabled = IsXMLFormattingMsgsEnabled && isXML };
        }

        /// <summary>
        /// Only the save case (isOpen false) does anything, routed through the SaveTerminal branch.
        /// </summary>
        public void OpenSaveAction(bool isOpen = true)
        {
            if (!isOpen)
            {
                AdvanceTabSendCommands("SaveTerminal");
            }
        }

        /// <summary>
        /// Dispatches on the parameter string: localized button captions from MainWindowRes and
        /// fixed keywords such as "TerminalSend". With no device selected every action, including
        /// clear and save, is ignored.
        /// </summary>
        private void AdvanceTabSendCommands(string modeParam)
        {
            if (CurrentDevice == null)
            {
                return;
            }

            // StartsWith lets the clear caption plus "List" also clear the command list; the
            // display is signalled to clear and the current args' data is emptied in place.
            if (modeParam.StartsWith(MainWindowRes.AdvancedClearButton))
            {
                AnalyticsHelper.AnalyticsHelper.TrackEvent("Advanced", "Button", "Clear");
                ADV_TerminalTabCMDs     = "ClearDisplay";

                if (modeParam == (MainWindowRes.AdvancedClearButton + "List"))
                {
                    ADV_TerminalCommandList.Clear();
                }

                ADV_TerminalTabCMDs     = string.Empty;
                ADV_TerminalDataArgs.Data = string.Empty;
            }
            else if (modeParam == MainWindowRes.AdvancedCopyButton)
            {
                AnalyticsHelper.AnalyticsHelper.TrackEvent("Advanced", "Button", "Copy");
                ADV_TerminalTabCMDs     = "Copy";
            }
            else if (modeParam == MainWindowRes.AdvancedFactoryDefaultsButton)
            {
                // Factory defaults, save and reboot are refused with a warning while the device is
                // locked.
                if (CurrentDevice.IsDevice82XLocked)
                {
                    wpfDialogService.Show
                    (string.Format(MainWindowRes.LockedOperationNotFunctionalInfo, MainWindowRes.AdvancedFactoryDefaultsButton), 
                    ResourceLibrary.Brand.Properties.Resources.WindowTitle, 
                    MessageBoxButton.OK, 
                    MessageBoxImage.Warning);
                    return;
                }

                AnalyticsHelper.AnalyticsHelper.TrackEvent("Advanced", "Button", "Factory Defaults");

                ADV_SendCommand(AdvancedTabCMDs.FactoryDefaults);

                // A 2700 reachable by IP re-reads its reader info after the reset.
                if(!string.IsNullOrEmpty(CurrentDevice.DeviceIpAddress) && CurrentDevice.Is2700)
                {
                    CurrentDevice.RefreshReaderInfo();
                }
            }
            else if (modeParam == MainWindowRes.AdvancedSaveButton)
            {
                if (CurrentDevice.IsDevice82XLocked)
                {
                    wpfDialogService.Show
                    (string.Format(MainWindowRes.LockedOperationNotFunctionalInfo, MainWindowRes.AdvancedSaveButton), 
                    ResourceLibrary.Brand.Properties.Resources.WindowTitle, 
                    MessageBoxButton.OK, 
                    MessageBoxImage.Warning);
                    return;
                }

                AnalyticsHelper.AnalyticsHelper.TrackEvent("Advanced", "Button", "Save");

                ADV_SendCommand(AdvancedTabCMDs.Save);
            }
            else if (modeParam == MainWindowRes.AdvancedRebootButton)
            {
                if (CurrentDevice.IsDevice82XLocked)
                {
                    wpfDialogService.Show
                    (string.Format(MainWindowRes.LockedOperationNotFunctionalInfo, MainWindowRes.AdvancedRebootButton),
                    ResourceLibrary.Brand.Properties.Resources.WindowTitle,
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                    return;
                }

                AnalyticsHelper.AnalyticsHelper.TrackEvent("Advanced", "Button", "Reboot");

                // Base stations need their own reboot command.
                if(CurrentDevice.IsBaseStation)
                {
                    ADV_SendCommand(AdvancedTabCMDs.RebootA271);
                }
                else
                {
                    ADV_SendCommand(AdvancedTabCMDs.Reboot);
                }
            }
            else if (modeParam == MainWindowRes.AdvancedSendLineFeed)
            {
                TerminalAddNewLine();
            }
            else if (modeParam == "TerminalSend")
            {
                if (!string.IsNullOrEmpty(ADV_TerminalCommand))
                {
                    ADV_SendCommand(ADV_TerminalCommand);
                }
                // Toggling false then true and notifying again makes the view refocus the command
                // box even when the stored value cannot change in developer mode.
                ADV_TerminalCommandGotFocus = false;
                ADV_TerminalCommandGotFocus = true;
                OnPropertyChanged(nameof(ADV_TerminalCommandGotFocus));
            }
            else if (modeParam == "TerminalSearchText")
            {
                TerminalSearchText();
            }
            else if (modeParam == "ShowSearch")
            {
                AnalyticsHelper.AnalyticsHelper.TrackEvent("Advanced", "Button", "Search");
                ADV_ShowSearch      = !ADV_ShowSearch;

                // Closing the search panel clears the search text and tells the view to drop
                // highlighting.
                if (!ADV_ShowSearch)
                {
                    ADV_SearchText      = string.Empty;
                    ADV_SearchRichText  = ADV_SearchText;
                }
            }
            else if (modeParam == "SaveTerminal")
            {
                // Copy is posted before Save, which writes the clipboard's current text to the
                // chosen file.
                ADV_TerminalTabCMDs    = "Copy";
                Save();
            }
            else if (modeParam == "SetTime")
            {
                // The locked warning here passes the format string unfilled.
                if (CurrentDevice.IsDevice82XLocked)
                {
                    wpfDialogService.Show
                    (MainWindowRes.LockedOperationNotFunctionalInfo,
                    ResourceLibrary.Brand.Properties.Resources.WindowTitle,
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                    return;
                }

                SetReaderTime();
            }
        }

        /// <summary>
        /// Returns Hidden rather than Collapsed, so the button keeps its layout space.
        /// </summary>
        private Visibility BoolToVisHelper(bool value)
        {
            if (value)
            {
                return Visibility.Visible;
            }

            return Visibility.Hidden;
        }

        /// <summary>
        /// Sends one command with the lock rules applied. A fifth character of 'G' marks a command
        /// that may still be sent to a locked device; for example "CKDTGDT" has 'G' at index 4,
        /// while "CFS" is too short and does not qualify.
        /// </summary>
        private void ADV_SendCommand(string command)
        {
            bool commandHasGValue   = false;

            if (command.Length >= 5)
            {
                commandHasGValue    = command[4].Equals('G');
            }

            // With no device selected the command is dropped and both the bound list and the MRU
            // store are cleared.
            if (CurrentDevice == null)
            {
                ADV_TerminalCommandList.Clear();
                ToolMenuVM._mruTerminalCommand.Clear();
            }
            else
            {

                // CFLKXRS gets special handling only on a locked device; on an unlocked one it
                // falls through to the normal send.
                if (command.Equals("CFLKXRS"))
                {
                    if(CurrentDevice.IsDevice82XLocked)
                    {
                        var lockResponse    = CurrentDevice.TerminalSendData("CFLKXRS");

                        // Waits three seconds for the device to act on CFLKXRS before sending the
                        // follow-up.
                        System.Threading.Thread.Sleep(3000);

                        // On a response of 1 it sends the longer command built here and reports it
                        // to DP82xUtility, then restores command so the MRU records CFLKXRS rather
                        // than the longer string, and marks the device unlocked.
                        if (lockResponse == 1)
                        {
                            command     = "CFLKXLKuGt@<DEVICE_LOCK_KEY>uCtL";
                            CurrentDevice.TerminalSendData(command);
                            DP82xUtility.LockingUnlockingCommandSentByCommand(CurrentDevice, command);
                            command     = "CFLKXRS";
                            
                            if (!ADV_TerminalCommandList.Contains(command))
                            {
                                ToolMenuVM._mruTerminalCommand.Insert(command);
                            }

                            CurrentDevice.IsDevice82XLocked     = false;
                        }
                        // A locked device returns here whatever the response was, so this command
                        // is never sent a second time below.
                        return;
                    }
                }
                else if(command.StartsWith("CFLKXUKuGt"))
                {
                    CurrentDevice.TerminalSendData(command);

                    CurrentDevice.SendLockStatusCheck82X(string.Empty);
                    return;
                }

                // On a locked device only "CFG" and commands whose fifth character is 'G' get
                // through; all others show the locked warning.
                if (CurrentDevice.IsDevice82XLocked && (!command.Equals("CFG") && !commandHasGValue))
                {
                    wpfDialogService.Show
                    (string.Format(MainWindowRes.LockedOperationNotFunctionalInfo, MainWindowRes.AdvancedSendData),
                    ResourceLibrary.Brand.Properties.Resources.WindowTitle,
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                    return;
                }

                AnalyticsHelper.AnalyticsHelper.TrackEvent("Advanced", "ButtonSendCommand", command);
                CurrentDevice.TerminalSendData(command);
                // Duplicates are detected against the bound list, so a command already shown is
                // not inserted into the MRU again.
                if (!ADV_TerminalCommandList.Contains(command))
                {
                    ToolMenuVM._mruTerminalCommand.Insert(command);
                }
            }
        }
    }
}
