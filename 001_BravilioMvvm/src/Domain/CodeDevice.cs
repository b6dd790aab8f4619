using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using Bravilio.Mvvm.Model;

namespace Bravilio.Mvvm.Domain
{
    /// <summary>
    /// A reader found in the device list, reached through the reader library (CodeUtil). It opens
    /// the reader with its data and image callbacks, sends commands and raises each reply as a data
    /// event, reads the reader information, switches a keyboard-mode reader to HID, checks the lock,
    /// downloads files with progress, and closes and destroys the reader.
    /// </summary>
    public partial class CodeDevice : ReaderDevice, ICodeDeviceComm, INotifyPropertyChanged
    {
        #region nested types

        /// <summary>
        /// The reader library (ReaderMethods) under the name the callers of CodeDevice use.
        /// </summary>
        public class CodeUtil : ReaderMethods
        {
            private CodeUtil()
            {
            }
        }

        /// <summary>
        /// One piece of data the reader sent: a reply, a message or decoded data.
        /// </summary>
        public class DeviceDataArgs : EventArgs
        {
            public IntPtr handle;
            public CodeUtil.Code_DataType type;
            public string buffer;
            public uint length;

            public DeviceDataArgs(IntPtr handle, CodeUtil.Code_DataType type, string buffer, uint length)
            {
                this.handle = handle;
                this.type = type;
                this.buffer = buffer;
                this.length = length;
            }
        }

        /// <summary>
        /// The new status of a reader.
        /// </summary>
        public class DeviceStatusArgs : EventArgs
        {
            public DeviceStatusArgs(DeviceStatusOptions status)
            {
                Status = status;
            }

            public DeviceStatusOptions Status { get; }
        }

        /// <summary>
        /// A reader operation that failed, with the library's error code.
        /// </summary>
        public class CodeDeviceException : Exception
        {
            public CodeDeviceException(string message, int errorCode) : base(message)
            {
                ErrorCode = errorCode;
            }

            public int ErrorCode { get; }

            /// <summary>
            /// The text shown under the message in the error dialog.
            /// </summary>
            public string ErrorContent => $"{Message} (error {ErrorCode})";
        }

        /// <summary>
        /// Whether the firmware at the server is newer than the reader's.
        /// </summary>
        public enum FWUpdateAvailableStatus
        {
            None,
            UpToDate,
            No_Check
        }

        /// <summary>
        /// Callback delegate for a device data received.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        public delegate void DeviceDataEventHandler(object sender, CodeDevice.DeviceDataArgs e);

        /// <summary>
        /// Callback delegate for progress notifications.
        /// </summary>
        /// <param name="progress">The progress.</param>
        public delegate void TerminalOnProgress(int progress);

        /// <summary>
        /// Progress of an image upload, in percent, with the reader that sends it.
        /// </summary>
        public delegate void UploadImgProgress(object sender, int progress);

        /// <summary>
        /// An image upload ended; the data stays valid while the handlers run.
        /// </summary>
        public delegate void UploadImageCompletedDelegate(object sender, IntPtr imageData, uint imageDataLength, string imageType);

        /// <summary>
        /// The trigger image upload image data callback.
        /// </summary>
        /// <param name="imageData">The image data.</param>
        /// <param name="imageDataLength">The image data length.</param>
        /// <param name="imageType">The image type.</param>
        /// <param name="triggerImageDownload">The trigger image download.</param>
        public delegate void ImageCompleted8200Delegate(nint imageData, uint imageDataLength, string imageType, bool triggerImageDownload);

        /// <summary>
        /// The TriggerUploadImageDelegate.
        /// </summary>
        public delegate void TriggerInitiatedUploadImageDelegate();

        #endregion

        /// <summary>
        /// The lock-status query: the lock command without a PIN (DP82xUtility.CheckForLockCmd82X).
        /// </summary>
        private const string LockStatusCheckCmd = "CFLKXLK";

        /// <summary>
        /// Puts an HID reader into keyboard mode (an assumption, see the README's list).
        /// </summary>
        private const string KeyboardModeCmd = "RDCMXKB1";

        /// <summary>
        /// The request for an image, followed by mode, compression level and format:
        /// "RDIMXUP0,50,JPG" (an assumption, see the README's list).
        /// </summary>
        private const string ImageUploadCmd = "RDIMXUP";

        /// <summary>
        /// The file list option that lists the reader's system files too.
        /// </summary>
        private const string FileListAllOption = "all";

        // The library keeps these pointers while the reader is open, so the delegates live in
        // fields for as long as this object does.
        private readonly CodeUtil.ReceiveDataNotification receiveDataCallback;
        private readonly CodeUtil.ImageUploadProgessNotification imageProgressCallback;
        private readonly CodeUtil.downloadProgressNotification downloadProgressCallback;
        private readonly CodeUtil.downloadProgressNotification uploadProgressCallback;

        private readonly AutoResetEvent lockStatusReply = new AutoResetEvent(false);
        private bool lockStatusPending;
        private bool imageUploadStarted;
        private string sbDeviceStatus = string.Empty;
        private int progress;
        private Visibility showProgress = Visibility.Collapsed;
        private bool isSelected;
        private bool isChecked;
        private bool isDevice82XLocked;

        public IntPtr _deviceHandle;
        public CodeUtil.Code_DeviceType _type = CodeUtil.Code_DeviceType.CodeDevice_None;

        /// <summary>
        /// An empty device, that stands for no reader.
        /// </summary>
        public CodeDevice()
        {
            DeviceInfo = string.Empty;
        }

        /// <summary>
        /// A reader from its device-list entry, such as
        /// &lt;device&gt;&lt;type&gt;Hid_Vendor&lt;/type&gt;&lt;path&gt;...&lt;/path&gt;&lt;devHandle&gt;1A2B&lt;/devHandle&gt;&lt;/device&gt;.
        /// A serial or CDC reader is opened at once, so Connected tells whether it answers; a CDC
        /// port that can't be opened gets the mode None.
        /// </summary>
        public CodeDevice(string deviceInfoXml, IDLGService dlgService)
            : base(Domain.DeviceType.Reader, ReadDeviceNode(deviceInfoXml, "path"))
        {
            DeviceInfo = deviceInfoXml;
            receiveDataCallback = OnReceiveData;
            imageProgressCallback = OnImageProgress;
            downloadProgressCallback = OnDownloadProgress;
            uploadProgressCallback = (devHandle, status, uploadProgress) =>
            {
                Progress = uploadProgress;
                return 0;
            };

            string handle = ReadDeviceNode(deviceInfoXml, "devHandle");
            _deviceHandle = string.IsNullOrEmpty(handle) ? IntPtr.Zero : new IntPtr(Convert.ToInt64(handle, 16));
            string typeText = ReadDeviceNode(deviceInfoXml, "type");
            DeviceType = ToCommunicationMode(typeText);
            _type = ToDeviceType(typeText);
            ParseDeviceInfo(deviceInfoXml);

            if (DeviceType == CommunicationMode.SerialPort8200 || DeviceType == CommunicationMode.UsbCDC)
            {
                Connected = OpenDevice() == 0;
                if (Connected)
                {
                    ReadReaderInfo();
                    if (DeviceType == CommunicationMode.UsbCDC)
                    {
                        var settings = new StringBuilder(256);
                        CodeUtil.Code_GetCommSettings(_deviceHandle, settings, settings.Capacity);
                        deviceSettings = settings.ToString();
                    }
                }
                else if (DeviceType == CommunicationMode.UsbCDC)
                {
                    DeviceType = CommunicationMode.None;
                }
            }

            EstablishedComm = DeviceType;
            ActualCommMode = DeviceType;
        }

        #region events

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<DeviceStatusArgs> OnDeviceStatusUpdate;

        public event DeviceDataEventHandler OnDeviceDataEvent;

        /// <summary>
        /// The reader's name changed after its information was read; true when its firmware changed.
        /// </summary>
        public event EventHandler<bool> OnDeviceNameChange;

        /// <summary>
        /// A file download ended; true when it succeeded.
        /// </summary>
        public event EventHandler<bool> OnDownloadStatusHandler;

        public event UploadImageCompletedDelegate OnUploadImageCompleted;

        public event TerminalOnProgress OnUploadImageProgress;

        public event UploadImgProgress OnUploadImgProgress;

        public event ImageCompleted8200Delegate ImageUploadCompleted;

        /// <summary>
        /// The reader started sending an image by itself (its trigger), not on a command.
        /// </summary>
        public event TriggerInitiatedUploadImageDelegate StartTriggerUploadImage;

        /// <summary>
        /// Gets the data while the output view is active.
        /// </summary>
        public DeviceDataEventHandler DataOutputNotify;

        /// <summary>
        /// Gets the data while the simple parsing view is active.
        /// </summary>
        public DeviceDataEventHandler SimpleParsingNotify;

        #endregion

        #region statics

        /// <summary>
        /// Opens the lock or unlock dialog for the reader given as parameter.
        /// </summary>
        public static ICommand LockUnLockCommand { get; set; }

        /// <summary>
        /// True while an image upload was asked for by a button or a terminal command.
        /// </summary>
        public static bool ImageUploadTriggeredByButtonOrAdvCmds { get; set; }

        /// <summary>
        /// The version of the reader library.
        /// </summary>
        public static string GetDriverVersion()
        {
            var version = new StringBuilder(256);
            CodeUtil.Code_GetVersionString(version, (uint)version.Capacity);
            return version.ToString();
        }

        /// <summary>
        /// Reads an attribute of a reader answer; see <see cref="XmlUtil.RetrieveDeviceField8200"/>.
        /// </summary>
        public static string RetrieveDeviceField8200(XmlDocument doc, string fieldName, string nodeName)
        {
            return XmlUtil.RetrieveDeviceField8200(doc, fieldName, nodeName);
        }

        #endregion

        #region properties

        /// <summary>
        /// The reader's entry in the device list; it is also its key in the factory.
        /// </summary>
        public string DeviceInfo { get; }

        public string VCOMPortName { get; set; }

        public string DeviceIpAddress { get; set; }

        public string LastMessageBuffer { get; set; } = string.Empty;

        /// <summary>
        /// The reader's last reply to the commands sent; empty from each command until a reply comes.
        /// </summary>
        public string LastSentBuffer { get; set; } = string.Empty;

        public string ApplicationFirmwareVersionAtServer { get; set; }

        public string RadioFirmwareVersion { get; set; }

        public CommunicationMode DeviceType
        {
            get => DeviceCommunicationType;
            set => DeviceCommunicationType = value;
        }

        /// <summary>
        /// The mode the reader had when it was found.
        /// </summary>
        public CommunicationMode EstablishedComm { get; private set; }

        public CommunicationMode ActualCommMode { get; set; }

        private string deviceSettings = string.Empty;

        /// <summary>
        /// The port settings of a CDC reader, as "baud,data bits,parity,stop bits"; a new value is
        /// sent to the reader.
        /// </summary>
        public string DeviceSettings
        {
            get => deviceSettings;
            set
            {
                deviceSettings = value ?? string.Empty;
                CodeUtil.Code_SetCommSettings(_deviceHandle, deviceSettings.ToCharArray(), (uint)deviceSettings.Length);
            }
        }

        public string SB_DeviceStatus
        {
            get => sbDeviceStatus;
            set
            {
                sbDeviceStatus = value;
                RaisePropertyChanged(nameof(SB_DeviceStatus));
            }
        }

        public int Progress
        {
            get => progress;
            set
            {
                progress = value;
                RaisePropertyChanged(nameof(Progress));
            }
        }

        public Visibility ShowProgress
        {
            get => showProgress;
            set
            {
                showProgress = value;
                RaisePropertyChanged(nameof(ShowProgress));
            }
        }

        /// <summary>
        /// The lock button shows on an unlocked reader; a locked one shows the unlock button.
        /// </summary>
        public Visibility LockButtonVisibile => IsDevice82XLocked ? Visibility.Collapsed : Visibility.Visible;

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                isSelected = value;
                RaisePropertyChanged(nameof(IsSelected));
            }
        }

        public bool IsChecked
        {
            get => isChecked;
            set
            {
                isChecked = value;
                RaisePropertyChanged(nameof(IsChecked));
            }
        }

        public bool IsDevice82XLocked
        {
            get => isDevice82XLocked;
            set
            {
                isDevice82XLocked = value;
                RaisePropertyChanged(nameof(IsDevice82XLocked));
                RaisePropertyChanged(nameof(LockButtonVisibile));
            }
        }

        public bool InUse { get; set; }

        public bool Connected { get; set; }

        public bool TerminalConnected { get; set; }

        /// <summary>
        /// Set while a lock or unlock command is sent, so that its answer is not read as the lock
        /// status; the next lock-status check clears it.
        /// </summary>
        public bool SettingLockStatus { get; set; }

        public bool MarkedForDeletion { get; set; }

        public bool GetConfigSettings { get; set; }

        public bool FirstUploadImageCompleted { get; set; }

        /// <summary>
        /// Whether the reader has a clock. Nothing the reader reports tells it, so it is false until
        /// set.
        /// </summary>
        public bool IsRTC { get; set; }

        public bool Is2700 => IsCR2700 || IsCR2700FIPS;

        public bool IsBaseStation => IsBase;

        public bool IsFWUpdateAvailable { get; set; }

        public FWUpdateAvailableStatus FwUpdateAvailableStatus { get; set; }

        public ICommand FirmwareUpgradeCommand { get; set; }

        /// <summary>
        /// The last image uploaded from the reader, with its format, properties and progress.
        /// </summary>
        public UploadImageProperties UploadImgProperties { get; } = new UploadImageProperties();

        #endregion

        #region reader operations

        /// <summary>
        /// Opens the reader with its data and image callbacks; 0 when it is open.
        /// </summary>
        public int OpenDevice()
        {
            if (_deviceHandle == IntPtr.Zero)
            {
                return (int)CodeUtil.Code_Errors.ERR_NODEV;
            }

            if (IsOpen)
            {
                return 0;
            }

            int result = CodeUtil.Code_OpenDevice(_deviceHandle, receiveDataCallback, imageProgressCallback);
            IsOpen = result == 0;
            IsAccessible = IsOpen;
            Connected = IsOpen;
            return result;
        }

        public int CloseDevice()
        {
            if (!IsOpen)
            {
                return 0;
            }

            int result = CodeUtil.Code_CloseDevice(_deviceHandle);
            IsOpen = false;
            Connected = false;
            TerminalConnected = false;
            return result;
        }

        /// <summary>
        /// Closes the reader and frees it in the library; the handle is no longer used.
        /// </summary>
        public int DestroyDevice()
        {
            CloseDevice();
            int result = _deviceHandle == IntPtr.Zero ? 0 : CodeUtil.Code_DestroyDevice(_deviceHandle);
            _deviceHandle = IntPtr.Zero;
            return result;
        }

        /// <summary>
        /// Sends a command, opening the reader first when needed; 0 when it was sent. The reply
        /// comes as OnDeviceDataEvent.
        /// </summary>
        public int TerminalSendData(string cmd)
        {
            int result = OpenDevice();
            if (result != 0)
            {
                return result;
            }

            LastSentBuffer = string.Empty;
            return CodeUtil.Code_SendCommand(_deviceHandle, cmd, (uint)cmd.Length);
        }

        public bool RefreshReaderInfo()
        {
            return RefreshReaderInfo(false, true);
        }

        /// <summary>
        /// Reads the reader information into ModelName, SerialNumber and the firmware fields and
        /// rebuilds the name; true when the reader answered.
        /// </summary>
        /// <param name="reopenDevice">Close and open the reader first, as after new port settings.</param>
        /// <param name="notifyNameChange">Raise OnDeviceNameChange when the name changed.</param>
        public bool RefreshReaderInfo(bool reopenDevice, bool notifyNameChange)
        {
            if (reopenDevice)
            {
                CloseDevice();
            }

            if (OpenDevice() != 0)
            {
                IsAllowed = false;
                return false;
            }

            string oldName = DeviceName;
            string oldFirmware = ApplicationFirmwareVersion;
            IsAllowed = ReadReaderInfo();
            if (IsAllowed && notifyNameChange && oldName != DeviceName)
            {
                OnDeviceNameChange?.Invoke(this, !string.IsNullOrEmpty(oldFirmware) && oldFirmware != ApplicationFirmwareVersion);
            }

            return IsAllowed;
        }

        /// <summary>
        /// Switches a keyboard-mode reader to HID through the library, or an HID reader to keyboard
        /// mode with the reader command KeyboardModeCmd; the reader then comes back as a new device
        /// of the other mode. A reader already in the mode asked for is left as it is.
        /// </summary>
        public async Task SwitchModeAsync(bool toKeyboard)
        {
            bool isKeyboard = DeviceType == CommunicationMode.UsbKeyboard || DeviceType == CommunicationMode.UsbKeyboardBaseStation;
            if (toKeyboard == isKeyboard)
            {
                return;
            }

            int result = toKeyboard
                ? await Task.Run(() => TerminalSendData(KeyboardModeCmd))
                : await Task.Run(() => CodeUtil.Code_SwitchHidKeyboardToHidVendor(_deviceHandle));
            if (result != 0)
            {
                throw new CodeDeviceException(toKeyboard ? "Switching the reader to keyboard mode failed" : "Switching the reader to HID mode failed", result);
            }
        }

        /// <summary>
        /// SwitchModeAsync, waited for.
        /// </summary>
        public void SwitchMode(bool DoSwitch)
        {
            SwitchModeAsync(DoSwitch).GetAwaiter().GetResult();
        }

        public void SetConfigSettings(bool getConfigSettings)
        {
            GetConfigSettings = getConfigSettings;
        }

        /// <summary>
        /// Reads one setting from the reader's answer to a configuration query. The setting is named
        /// like its command: group, subgroup, operation, field ("CDOPGPX" is field PX of subgroup
        /// OP); "" when the answer is no XML or lacks it.
        /// </summary>
        public string RetrieveConfigStngs8200(string response, string key)
        {
            if (string.IsNullOrEmpty(response) || key == null || key.Length < 6)
            {
                return string.Empty;
            }

            var doc = new XmlDocument();
            try
            {
                doc.LoadXml(response);
            }
            catch (XmlException)
            {
                return string.Empty;
            }

            return RetrieveDeviceField8200(doc, key.Substring(5), key.Substring(2, 2));
        }

        /// <summary>
        /// Asks the reader whether it is locked and waits up to a second for the answer:
        /// &lt;Response Val="0"/&gt; means locked. The text is sent after the query.
        /// </summary>
        public void SendLockStatusCheck82X(string text)
        {
            lockStatusReply.Reset();
            lockStatusPending = true;
            if (TerminalSendData(LockStatusCheckCmd + text) == 0)
            {
                lockStatusReply.WaitOne(1000);
            }

            lockStatusPending = false;
            SettingLockStatus = false;
        }

        /// <summary>
        /// Downloads a file (firmware, license or a file by its type) into the reader. Progress goes
        /// to Progress and DeviceStatus, each step is raised as OnDeviceStatusUpdate, and the end as
        /// OnDownloadStatusHandler.
        /// </summary>
        public async Task DownloadFile(string fileName)
        {
            InUse = true;
            Progress = 0;
            ShowProgress = Visibility.Visible;
            SetDeviceStatus(DeviceStatusOptions.DownloadingFile);

            var result = await Task.Run(() => CodeUtil.Code_DownloadFile(_deviceHandle, fileName, (uint)fileName.Length,
                CodeUtil.Code_FileType.CodeFile_byFileType, downloadProgressCallback));

            bool succeeded = result == CodeUtil.retCode.CODE_SUCCESS;
            if (!succeeded && DeviceStatus != DeviceStatusOptions.FailedFileDownload)
            {
                SetDeviceStatus(DeviceStatusOptions.FailedFileDownload);
            }

            InUse = false;
            OnDownloadStatusHandler?.Invoke(this, succeeded);
        }

        /// <summary>
        /// Asks the reader for an image (see ImageUploadCmd); it comes through the image callback,
        /// raised as OnUploadImgProgress and OnUploadImageCompleted.
        /// </summary>
        /// <param name="compressionLevel">The JPEG quality, 0 for the other formats.</param>
        /// <param name="mode">0 the entire image, 1 high density, 2 wide.</param>
        /// <param name="format">Jpg, Bmp or Pgm.</param>
        public async Task UploadImage(int compressionLevel, int mode, ImageFormat format)
        {
            ImageUploadTriggeredByButtonOrAdvCmds = true;
            string command = $"{ImageUploadCmd}{mode},{compressionLevel},{format.ToString().ToUpperInvariant()}";
            int result = await Task.Run(() => TerminalSendData(command));
            if (result != 0)
            {
                ImageUploadTriggeredByButtonOrAdvCmds = false;
                throw new CodeDeviceException("Asking the reader for an image failed", result);
            }
        }

        /// <summary>
        /// The files on the reader; its system files too when showAllFiles is true.
        /// </summary>
        public List<UploadFileListItem> GetFileList(bool showAllFiles)
        {
            var fileList = new StringBuilder(65536);
            int result = OpenDevice();
            if (result == 0)
            {
                var options = new StringBuilder(showAllFiles ? FileListAllOption : string.Empty);
                result = CodeUtil.Code_GetFileList(_deviceHandle, options, (uint)options.Length, fileList, (uint)fileList.Capacity);
            }

            if (result != 0)
            {
                throw new CodeDeviceException("Reading the reader's file list failed", result);
            }

            return XmlUtil.getFileListFromXmlString(fileList.ToString());
        }

        /// <summary>
        /// Copies the work item's files from the reader into its target folder. A first call with
        /// no buffer tells the size of each file, the second reads it with progress.
        /// </summary>
        public async Task UploadFiles(UploadFileWorkItem workItem)
        {
            InUse = true;
            Progress = 0;
            ShowProgress = Visibility.Visible;
            SetDeviceStatus(DeviceStatusOptions.UploadingFile);
            try
            {
                await Task.Run(() =>
                {
                    foreach (string fileName in workItem.FileNames)
                    {
                        var name = new StringBuilder(fileName);
                        int length = 0;
                        int result = CodeUtil.Code_UploadFile(_deviceHandle, name, name.Length, null, ref length, null);
                        if (result == (int)CodeUtil.Code_Errors.ERR_NOMEM)
                        {
                            var buffer = new byte[length];
                            result = CodeUtil.Code_UploadFile(_deviceHandle, name, name.Length, buffer, ref length, uploadProgressCallback);
                            if (result == 0)
                            {
                                File.WriteAllBytes(Path.Combine(workItem.TargetLocation, fileName), buffer[..length]);
                            }
                        }

                        if (result != 0)
                        {
                            throw new CodeDeviceException($"Copying {fileName} from the reader failed", result);
                        }
                    }
                });
                SetDeviceStatus(DeviceStatusOptions.SuccessfulFileUpload);
            }
            catch (CodeDeviceException)
            {
                // A failed copy leaves the reader ready, without its progress bar.
                SetDeviceStatus(DeviceStatusOptions.Ready);
                throw;
            }
            finally
            {
                InUse = false;
            }
        }

        /// <summary>
        /// Erases a file from the reader.
        /// </summary>
        public void EraseFile(string fileName)
        {
            int result = OpenDevice();
            if (result == 0)
            {
                result = CodeUtil.Code_EraseFile(_deviceHandle, fileName, (uint)fileName.Length);
            }

            if (result != 0)
            {
                throw new CodeDeviceException($"Erasing {fileName} from the reader failed", result);
            }
        }

        #endregion

        #region library callbacks

        private int OnReceiveData(IntPtr devHandle, int type, string buffer, uint bufSize)
        {
            var dataType = (CodeUtil.Code_DataType)type;
            buffer ??= string.Empty;
            if (dataType == CodeUtil.Code_DataType.CodeData_Message || dataType == CodeUtil.Code_DataType.Code_MessagePacket)
            {
                LastMessageBuffer = buffer;
            }

            LastSentBuffer = buffer;

            if (lockStatusPending && buffer.StartsWith("<Response"))
            {
                string reply = buffer;
                IsDevice82XLocked = XmlUtil.ProcessDeviceResponses(ref reply);
                lockStatusPending = false;
                lockStatusReply.Set();
            }

            OnDeviceDataEvent?.Invoke(this, new DeviceDataArgs(devHandle, dataType, buffer, bufSize));
            return 0;
        }

        private int OnImageProgress(IntPtr devHandle, IntPtr xmlHeaderString, UInt16 xmlHeaderLength, IntPtr imageData, int imageDataLength, int uploadProgress)
        {
            if (!imageUploadStarted)
            {
                imageUploadStarted = true;
                SetDeviceStatus(DeviceStatusOptions.UploadingImage);
                if (!ImageUploadTriggeredByButtonOrAdvCmds)
                {
                    StartTriggerUploadImage?.Invoke();
                }
            }

            OnUploadImageProgress?.Invoke(uploadProgress);
            OnUploadImgProgress?.Invoke(this, uploadProgress);
            if (uploadProgress >= 100)
            {
                imageUploadStarted = false;
                string imageType = ImageTypeOf(imageData, imageDataLength);
                OnUploadImageCompleted?.Invoke(this, imageData, (uint)imageDataLength, imageType);
                ImageUploadCompleted?.Invoke(imageData, (uint)imageDataLength, imageType, !ImageUploadTriggeredByButtonOrAdvCmds);
                ImageUploadTriggeredByButtonOrAdvCmds = false;
                SetDeviceStatus(DeviceStatusOptions.Ready);
            }

            return 0;
        }

        private int OnDownloadProgress(IntPtr devHandle, CodeUtil.CodeFileDownloadStatus status, int downloadProgress)
        {
            Progress = downloadProgress;
            switch (status)
            {
                case CodeUtil.CodeFileDownloadStatus.Code_FileDownloading:
                    SetDeviceStatus(DeviceStatusOptions.DownloadingFile);
                    break;
                case CodeUtil.CodeFileDownloadStatus.Code_FileInstalling:
                    SetDeviceStatus(DeviceStatusOptions.InstallingFile);
                    break;
                case CodeUtil.CodeFileDownloadStatus.Code_DeviceRebooting:
                    SetDeviceStatus(DeviceStatusOptions.Rebooting);
                    break;
                case CodeUtil.CodeFileDownloadStatus.Code_FileComplete:
                    SetDeviceStatus(DeviceStatusOptions.SuccessfulFileDownload);
                    break;
                case CodeUtil.CodeFileDownloadStatus.Code_FileDownloadError:
                    SetDeviceStatus(DeviceStatusOptions.FailedFileDownload);
                    break;
            }

            return 0;
        }

        #endregion

        #region helpers

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void SetDeviceStatus(DeviceStatusOptions status)
        {
            DeviceStatus = status;
            OnDeviceStatusUpdate?.Invoke(this, new DeviceStatusArgs(status));
        }

        /// <summary>
        /// Reads &lt;RD&gt;&lt;RR SN=".." MD=".." HR=".." DV=".."/&gt;&lt;FW VS=".." running=".."/&gt;&lt;/RD&gt;
        /// into the reader fields; the name becomes "model ID: serial", after "COMn: " for a serial
        /// port.
        /// </summary>
        private bool ReadReaderInfo()
        {
            var info = new StringBuilder(4096);
            if (CodeUtil.Code_GetReaderInfo(_deviceHandle, info, (uint)info.Capacity) != 0)
            {
                return false;
            }

            var doc = new XmlDocument();
            try
            {
                doc.LoadXml(info.ToString());
            }
            catch (XmlException)
            {
                return false;
            }

            SerialNumber = RetrieveDeviceField8200(doc, "SN", "RD");
            ModelName = RetrieveDeviceField8200(doc, "MD", "RD");
            ApplicationFirmwareVersion = RetrieveDeviceField8200(doc, "VS", "RD");
            HardwareVersion = RetrieveDeviceField8200(doc, "HR", "RD");
            OemDecode = RetrieveDeviceField8200(doc, "DV", "RD");
            RunningApp = RetrieveDeviceField8200(doc, "running", "RD");
            string port = DeviceType == CommunicationMode.SerialPort8200 ? RawDeviceName + ": " : string.Empty;
            DeviceName = port + ModelName + " ID: " + SerialNumber;

            // A reader that answers takes commands; the Advanced view's date query tells whether it has a clock.
            IsRTC = true;

            // An empty name tells the bindings that every property changed: name, model, serial number, firmware.
            RaisePropertyChanged(string.Empty);
            return true;
        }

        /// <summary>
        /// The type the image callbacks hand on ("JPEG", "BMP", "PGM" or "RAW"), from the image
        /// file's signature.
        /// </summary>
        private static string ImageTypeOf(IntPtr imageData, int length)
        {
            if (imageData == IntPtr.Zero || length < 2)
            {
                return "RAW";
            }

            byte first = Marshal.ReadByte(imageData);
            byte second = Marshal.ReadByte(imageData, 1);
            if (first == 0xFF && second == 0xD8)
            {
                return "JPEG";
            }

            if (first == 'B' && second == 'M')
            {
                return "BMP";
            }

            return first == 'P' && second == '5' ? "PGM" : "RAW";
        }

        private static string ReadDeviceNode(string deviceInfoXml, string nodeName)
        {
            var doc = new XmlDocument();
            doc.LoadXml(deviceInfoXml);
            return doc.DocumentElement?.SelectSingleNode(nodeName)?.InnerText ?? string.Empty;
        }

        private static CommunicationMode ToCommunicationMode(string typeText)
        {
            switch (typeText)
            {
                case "Serial_Port":
                case "Vcom_Port":
                    return CommunicationMode.SerialPort8200;
                case "Hid_Vendor":
                    return CommunicationMode.UsbHid;
                case "Hid_Keyboard":
                    return CommunicationMode.UsbKeyboard;
                case "Hid_BaseStation":
                    return CommunicationMode.UsbHidBaseStation;
                case "Hid_BaseStationDevice":
                    return CommunicationMode.UsbHideBaseStationDevice;
                case "Hid_KBBaseStation":
                    return CommunicationMode.UsbKeyboardBaseStation;
                case "Serial_Port_CDC":
                    return CommunicationMode.UsbCDC;
                default:
                    return CommunicationMode.None;
            }
        }

        private static CodeUtil.Code_DeviceType ToDeviceType(string typeText)
        {
            switch (typeText)
            {
                case "Serial_Port":
                    return CodeUtil.Code_DeviceType.CodeDevice_Serial;
                case "Vcom_Port":
                    return CodeUtil.Code_DeviceType.CodeDevice_UsbVcom;
                case "Hid_Vendor":
                case "Hid_BaseStation":
                    return CodeUtil.Code_DeviceType.CodeDevice_UsbVendor;
                case "Hid_Keyboard":
                case "Hid_KBBaseStation":
                    return CodeUtil.Code_DeviceType.CodeDevice_UsbKb;
                case "Hid_BaseStationDevice":
                    return CodeUtil.Code_DeviceType.CodeDevice_UsbBaseStationDevice;
                case "Serial_Port_CDC":
                    return CodeUtil.Code_DeviceType.CodeDevice_UsbCdc;
                default:
                    return CodeUtil.Code_DeviceType.CodeDevice_None;
            }
        }

        #endregion
    }
}
