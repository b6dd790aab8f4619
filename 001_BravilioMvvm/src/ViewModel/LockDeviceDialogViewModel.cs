/*
 * View model for a PIN dialog that sends a signed lock command to a device, or an unlock command
 * when a subclass overrides IsLock. The PIN is typed either into a PasswordBox or into a visible
 * text field bound to LockText, and the show/hide command keeps the two in step. OK runs
 * OKClicked, which checks the 4 to 8 character length and then calls LockButton_Clicked. That
 * method marks the device as setting its lock status, sends the command through the native handle,
 * waits, and asks the device for its lock status again. Length problems and exceptions are
 * reported through the dialog service.
 */
using Bravilio.Mvvm.Domain;
using Bravilio.Mvvm.VMDomain;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using ResourceLibrary.LocalResources;
using AnalyticsHelper;

namespace Bravilio.Mvvm.ViewModel
{
    public class LockDeviceDialogViewModel : ViewModelBase<LockDeviceDialogViewModel>
    {
        private string _lockText;
        private bool _okEnabled = false;
        private IDLGService DLGService;
        private CodeDevice codeDevice;

        /// <summary>
        /// Starts collapsed, so the visible PIN text field is hidden until the show/hide command
        /// first runs.
        /// </summary>
        private Visibility _PinVisibility = Visibility.Collapsed;

        public ICommand OnOKCommand { get; private set; }

        /// <summary>
        /// True for the lock dialog; the unlock dialog sends the unlock command instead.
        /// </summary>
        protected virtual bool IsLock => true;

        public ICommand ShowHidePWDCmd { get; private set; }


        public string LockText
        {
            get { return _lockText; }
            set
            {
                _lockText = value;
                // Enables OK only for 4 to 8 characters inclusive: "1234" enables it, while "123"
                // or a 9-character PIN disables it.
                if (_lockText.Length >= 4 && LockText.Length <= 8)
                    IsOKEnabled = true;
                else
                    IsOKEnabled = false;
                OnPropertyChanged("IsOKEnabled");
                OnPropertyChanged("LockText");
            }
        }

        public bool IsOKEnabled
        {
            get { return _okEnabled; }
            set
            {
                _okEnabled = value;
                OnPropertyChanged("IsOKEnabled");
            }
        }

        public Visibility PinVisibility
        {
            get
            {
                return _PinVisibility;
            }
            set
            {
                // Raises PropertyChanged only when the value actually changes.
                if (value != _PinVisibility)
                {
                    _PinVisibility = value;
                    OnPropertyChanged("PinVisibility");
                }
            }
        }
        /// <summary>
        /// Only wires the commands and stores the device and dialog service; no device call happens
        /// until OK is clicked.
        /// </summary>
        public LockDeviceDialogViewModel(CodeDevice device, IDLGService dlgService)
        {

            OnOKCommand = new RelayCommand<object>((param) => this.OKClicked(param));
            ShowHidePWDCmd = new RelayCommand<object>((param) => this.ShowHidePWDClicked(param));

            codeDevice = device;
            DLGService = dlgService;
        }
        private void ShowHidePWDClicked(object param)
        {
            // The command parameter must be the PasswordBox, or the cast throws.
            PasswordBox passwordBox = (PasswordBox)param;
            // The text is copied before the toggle so that the view being shown receives the
            // current PIN. When the visible field is about to be hidden, its text goes into the
            // password box. Otherwise the password is copied into LockText.
            if(_PinVisibility == Visibility.Visible)
            {
                passwordBox.Password = LockText;
            }
            else
            {
                LockText = passwordBox.Password;
            }
            PinVisibility = _PinVisibility == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
        }

        private void LockDevice_Initalized(object sender, EventArgs e)
        {

        }

        public async void OKClicked(object pwText)
        {
            // The parameter's string form is the PIN, checked against the same 4 to 8 character
            // range as LockText.
            string lockPIN = pwText.ToString();
            if (lockPIN.Length >= 4 && lockPIN.Length <= 8)
                await LockButton_Clicked(lockPIN);
            else
                DLGService.Show(MainWindowRes.LockUnlockPinLengthInfo, MessageBoxButton.OK);
        }

        private async Task LockButton_Clicked(string lockPIN)
        {
            try
            {

                // We bail if we are writing.
                if (codeDevice.InUse)
                    return;

                var test = codeDevice.IsDevice82XLocked;

                if (lockPIN.Length >= 4 && lockPIN.Length <= 8)
                {
                    // Get the lock/unlock command session
                    string lockcmd = DP82xUtility.EncryptSignLockCmd(lockPIN, IsLock);

                    // We need to indicate that we are setting the lock status, otherwise we get confused when
                    // we get the status back from the device as to if the device is locked or if it is just our 
                    // get device status request.
                    codeDevice.SettingLockStatus = true;

                    // The command length is passed as a uint character count of the command
                    // string.
                    CodeDevice.CodeUtil.NativeMethods.Code_SendCommand(codeDevice._deviceHandle, lockcmd, (uint)lockcmd.Length);

                    // The status check runs only after a 100 ms pause following the send.
                    await Task.Delay(100);
                    // We re-check that device is locked
                    codeDevice.SendLockStatusCheck82X("");

                    // The analytics event is recorded only when the re-queried status reports the
                    // device as locked.
                    if(codeDevice.IsDevice82XLocked)
                        AnalyticsHelper.AnalyticsHelper.TrackEvent("Device", "ButtonLock", "On");

                }
                else
                {
                    DLGService.Show(MainWindowRes.LockUnlockPinLengthInfo, MessageBoxButton.OK);
                }

            }
            catch (Exception E)
            {
                // The message shown includes both the exception message and its stack trace.
                DLGService.Show("There is an error locking the device : " + E.Message + " \n " + E.StackTrace, MessageBoxButton.OK);
            }

        }
    }
}
