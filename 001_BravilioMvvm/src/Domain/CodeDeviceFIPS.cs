/*
 * Builds a FIPS variant of a connected code device from that device's reported details. It copies
 * those details over and marks the security type. The model and device names of CR2700 and A271
 * units get a FIPS suffix. The default instance wires its firmware command to a file download and
 * lets it run while the device is not in use. ConnectTerminal sends a terminal command only after
 * the device opens.
 */
using Bravilio.Mvvm.VMDomain;
using Bravilio.Mvvm.ViewModel;
using ResourceLibrary.LocalResources;
using System;
using System.Windows;
using System.Windows.Threading;

namespace Bravilio.Mvvm.Domain
{
    public class CodeDeviceFIPS : CodeDevice
    {
        #region ctors section

        /// <summary>
        /// Constructs an empty Device
        /// </summary>
        public CodeDeviceFIPS()
        {

            CurrentFileDownload = string.Empty;
            IsFWUpdateAvailable = false;
            // The command's execute and can-execute handlers are the two private methods below.
            // Both receive the command parameter as a file name.
            FirmwareUpgradeCommand = new RelayCommand<string>(x => EmptyUpgradeCommandHandler(x), x => CanExecuteFirmwareUpgradeCommand(x));
        }

        /// <summary>
        /// Copy constructor for templating a new device based on a just connected device 
        /// </summary>
        internal CodeDeviceFIPS(CodeDevice device) : base(device.DeviceInfo, null)
        {
            // Passing null to the base constructor means everything shown is copied over property
            // by property below.
            string di = device.DeviceInfo;
            this.DeviceName = device.DeviceName;
            this.ModelName = device.ModelName;
            this.ApplicationFirmwareVersion = device.ApplicationFirmwareVersion;
            this.BootFirmwareVersion = device.BootFirmwareVersion;
            this.RunningApp = device.RunningApp;
            this.OemDecode = device.OemDecode;
            this.OemID = device.OemID;
            this.HardwareVersion = device.HardwareVersion;
            this.HasDisplay = device.HasDisplay;
            this.FlashVersion = device.FlashVersion;
            this.RootFileSystem = device.RootFileSystem;

            this.RadioAddress = device.RadioAddress;
            this.RadioFirmwareVersion = device.RadioFirmwareVersion;
            this.RadioSoftDeviceVersion = device.RadioSoftDeviceVersion;
            this.RadioName = device.RadioName;
            this.DeviceStatus = device.DeviceStatus;

            this.devInfo = di;

            this.CurrentAction = ActionDescriptor.Configuration;
            DeviceSecurity = "FIPS Device";
            // A model or device name of exactly "CR2700" selects this case. Example: ModelName
            // "CR2700" with DeviceName "CR2700 77" becomes ModelName "CR2700 FIPS" and DeviceName
            // "CR2700 FIPS 77".
            if (ModelName == "CR2700" || DeviceName == "CR2700")
            {
                DeviceSecurity = "FIPS Reader";
                ModelName = "CR2700 FIPS";
                // The check stops a name that already carries the suffix from getting it twice.
                if (!DeviceName.Contains("CR2700 FIPS"))
                {
                    DeviceName = DeviceName.Replace("CR2700", "CR2700 FIPS");
                }

            }
            else if (ModelName == "A271" || DeviceName == "A271")
            {
                DeviceSecurity = "FIPS Base Station";
                ModelName = "A271 FIPS";
                if (!DeviceName.Contains("A271 FIPS"))
                {
                    DeviceName = DeviceName.Replace("A271", "A271 FIPS");
                }
            }
        }
        ~CodeDeviceFIPS()
        {
            // Runs when the garbage collector finalizes the object, so the device is closed even
            // if no one closed it before.
            CloseDevice();
        }
        #endregion
        #region functions

        /// <summary>
        /// DownloadFile command, from the device
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private async void EmptyUpgradeCommandHandler(string fileName)
        {
            // As an async void handler, it returns to the command at the first await. The caller
            // cannot wait for the download or catch its errors.
            CurrentFileDownload = fileName;
            await DownloadFile(CurrentFileDownload);
        }

        private bool CanExecuteFirmwareUpgradeCommand(string fileName)
        {
            // The result is true whenever InUse is false, whether or not the file exists, and
            // false while the device is in use.
            if (System.IO.File.Exists(fileName) && !InUse)
            {
                return true;
            }
            if ((!InUse))
            {
                return true;
            }

            return false;
        }
        CodeDeviceException FIPSException = new CodeDeviceException("Initial FIPS Root Exception", -1);
        ActionDescriptor currentAction;
        #endregion
        #region Properties
        /// <summary>
        /// Used to update status which is reported
        /// </summary>
        public ActionDescriptor CurrentAction
        {
            // A plain backing field; setting it raises no change notification.
            get { return currentAction; }
            set { currentAction = value; }
        }

        /// <summary>
        /// Device information used in Exceptions when the device serial number is not known.
        /// </summary>
        string devInfo = string.Empty;
        string CurrentFileDownload = string.Empty;

        #endregion
        #region functions
        /// <summary>
        /// Connects the terminal and sends the command only when OpenDevice returns 0; a reader
        /// that fails to open stays as it was.
        /// </summary>
        internal void ConnectTerminal(string command)
        {
            if (OpenDevice() == 0)
            {
                Connected = true;
                TerminalConnected = true;
                DeviceStatus = DeviceStatusOptions.TerminalConnected;

                TerminalSendData(command);
            }
        }
        #endregion
    }
}
