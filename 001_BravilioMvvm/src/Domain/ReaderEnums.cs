using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Bravilio.Mvvm.Domain
{
    public class ReaderMethods
    {
        /// <summary>
        /// The constructor stops instances from being created; all members are static or nested.
        /// CodeDevice.CodeUtil derives from this class, the name its callers use.
        /// </summary>
        protected ReaderMethods()
        {

        }

        /// <summary>
        /// Delegates passed to the driver must stay referenced for as long as the driver may call
        /// them, or the garbage collector can reclaim them while native code still holds the
        /// pointer.
        /// </summary>
        public delegate void HWChange(int status, StringBuilder deviceList, uint deviceListLength);
        [DllImport("CodeUtil2.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int Code_Init();
        [DllImport("CodeUtil2.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int Code_Init2(HWChange handler);
        public delegate void deviceNotification(int status, StringBuilder xmlString, uint xmlStringLength);
        public delegate int ImageUploadProgessNotification(IntPtr devHandle, IntPtr xmlHeaderString, UInt16 xmlHeaderLength, IntPtr imageData, int imageDataLength, int progress);
        public delegate int ReceiveDataNotification(IntPtr devHandle, int type, string buffer, uint bufSize);
        public delegate int downloadProgressNotification(IntPtr devHandle, CodeFileDownloadStatus status, int progress);
        public delegate int OnProgressCallback(IntPtr handle, int progress);
        [DllImport("CodeUtil2.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern retCode Code_DownloadFile(IntPtr devHandle, [MarshalAs(UnmanagedType.LPStr)] string fileName,
                                                          UInt32 fileNameLength, Code_FileType fileType, downloadProgressNotification progessCallback);

        /// <summary>
        /// This declaration sets no calling convention or character set, so it falls back to the
        /// platform defaults (StdCall and Ansi) rather than the Cdecl used by most calls here.
        /// </summary>
        [DllImport("CodeUtil2.dll")]
        public static extern int Code_DownloadFirmware(IntPtr handle, string filename, UInt32 fileNameLength, downloadProgressNotification progressCallback);
        [DllImport("CodeUtil2.dll")]
        public static extern int Code_CloseDevice(IntPtr handle);

        [DllImport("CodeUtil2.dll", EntryPoint = "Code_OpenDevice", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Code_OpenDevice(IntPtr handle, ReceiveDataNotification receiveDataCallback, ImageUploadProgessNotification imageProgressCallback);

        [DllImport("CodeUtil2.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int Code_SendCommand(IntPtr handle, string cmd, UInt32 cmdsize);
        [DllImport("CodeUtil2.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int Code_DestroyDevice(IntPtr handle);
        [DllImport("CodeUtil2.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int Code_DetectDevices(StringBuilder xmlString, uint xmlStringLength, deviceNotification deviceNotificationCallback);
        /// <summary>
        /// MarshalAs LPStr on a StringBuilder passes a writable ANSI buffer, and bufferSize should
        /// not be larger than the builder's capacity.
        /// </summary>
        [DllImport("CodeUtil2.dll")]
        public static extern int Code_GetDeviceList([MarshalAs(UnmanagedType.LPStr)] StringBuilder buffer, uint bufferSize);
        [DllImport("CodeUtil2.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int Code_GetVersionString(StringBuilder version, UInt32 length);

        [DllImport("CodeUtil2.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int Code_SwitchHidKeyboardToHidVendor(IntPtr devHandle);
        /// <summary>
        /// The settings char array is marshalled as an array of ANSI characters, and length gives its size to
        /// the driver.
        /// </summary>
        [DllImport("CodeUtil2.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int Code_SetCommSettings(IntPtr handle, [MarshalAs(UnmanagedType.LPArray)] char[] settings, UInt32 length);
        [DllImport("CodeUtil2.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int Code_GetCommSettings(IntPtr devHandle, StringBuilder xmlString, int xmlStringLength);

        [DllImport("CodeUtil2.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int Code_GetReaderInfo(IntPtr handle, StringBuilder xmlString, UInt32 xmlStringLength);

        /// <summary>
        /// bufferLength is passed by reference, so the driver can report how many bytes it wrote
        /// into buffer.
        /// </summary>
        [DllImport("CodeUtil2.dll")]
        public static extern int Code_UploadFile(IntPtr handle, StringBuilder fileName, int fileNameLength, byte[] buffer, ref int bufferLength, downloadProgressNotification progressCallback);
        [DllImport("CodeUtil2.dll")]
        public static extern int Code_GetFileList(IntPtr handle, StringBuilder options, UInt32 optionslength, StringBuilder fileList, UInt32 fileListLength);
        [DllImport("CodeUtil2.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int Code_EraseFile(IntPtr handle, string fileName, UInt32 fileNameLength);

        public enum Code_DataType
        {
            Code_CommandPacket = 0,
            Code_MessagePacket = 1,
            CodeData_Packet = 2,
            CodeData_NonPacket = 3,
            CodeData_Message = 4,
            /// <summary>
            /// Counts the members above and is not a packet type itself.
            /// </summary>
            Num_CodeDataTypes = 5,
            /// <summary>
            /// Data that the client parses itself; numbered after the count (an assumption, see the
            /// README's list).
            /// </summary>
            CodeData_ClientParse = 6,
        }

        public enum Code_DeviceStatus
        {
            status_ready = 0,
            status_modeChange = 1,
            status_open = 2,
            status_upgrade = 3,
            status_upgrade_failure = 4,
            status_upgrade_canceled = 5,
        }

        //Code device operation errors
        public enum Code_Errors
        {
            ERR_NOERR = 0,
            ERR_INVALID = 1,
            ERR_NODEV = 2,
            ERR_NOMEM = 3,
            ERR_NODATA = 4,
            ERR_DEVIO = 5,
            ERR_BUSY = 6,
            ERR_NOTCONNECTED = 7,
            ERR_NOSUPP = 8,
        }

        public enum Code_DeviceType
        {
            /** Code Serial device */
            CodeDevice_Serial = 0,
            /** Code Websocket device */
            CodeDevice_WebSocket = 1,
            /** Code device in HID Keyboard mode */
            CodeDevice_UsbKb = 2,
            /** Code Device in USB Vendor mode */
            CodeDevice_UsbVendor = 3,
            /** Code Device in VOM Vendor mode */
            CodeDevice_UsbVcom = 4,
            /** Code Device in CDC mode */
            CodeDevice_UsbCdc = 5,
            /** No Code device */
            CodeDevice_None = 6,
            /** Code device behind a USB base station */
            CodeDevice_UsbBaseStationDevice = 7,
        }

        public enum Code_FileType
        {
            /// <summary>
            /// Uses -1 so that the real file types start at 0.
            /// </summary>
            CodeFile_none = -1,
            CodeFile_Firmware = 0,
            CodeFile_License = 1,
            CodeFile_byFileType = 2,
            /// <summary>
            /// Counts the file types and is not a valid file type to pass.
            /// </summary>
            Num_CodeFileTypes = 3,
        }

        /// <summary>
        /// This type is returned only by Code_DownloadFile; it uses 1 for success, while the
        /// int-returning calls use Code_Errors, where 0 means no error.
        /// </summary>
        public enum retCode { CODE_FAILURE = 0, CODE_SUCCESS = 1 };

        public enum CodeFileDownloadStatus
        {
            /// <summary>
            /// Two members share -1, so a status of -1 cannot tell a download error from an invalid
            /// handle.
            /// </summary>
            Code_FileDownloadError = -1,
            Code_DeviceInvalidHandle = -1,
            Code_FileDownloading = 0,
            Code_FileInstalling = 1,
            Code_DeviceRebooting = 2,
            Code_DeviceDisconnected = 3,
            Code_DeviceConnected = 4,
            Code_FileComplete = 5,
            Code_FileUploading = 6,
            /// <summary>
            /// Recovery (DFU) statuses, numbered after the others (an assumption, see the README's
            /// list); the reader library's stand-in uses the same ones.
            /// </summary>
            NONE = 7,
            FLASH_INITIALIZED = 8,
            FLASH_IN_PROGRESS = 9,
            FLASH_SUCCESS = 10,
            FLASH_FAILURE = 11,
            FLASH_VERIFY_FAILURE = 12,
            NEED_NMIBSR = 13,
        }

        /// <summary>
        /// Calls that callers reach as CodeUtil.NativeMethods: sending a command, and the recovery
        /// (DFU) of a reader whose firmware is broken.
        /// </summary>
        public static class NativeMethods
        {
            public static int Code_SendCommand(IntPtr handle, string cmd, UInt32 cmdsize)
            {
                return ReaderMethods.Code_SendCommand(handle, cmd, cmdsize);
            }

            /// <summary>
            /// Writes the ports of the readers waiting in recovery mode, one "COMn" after the other.
            /// </summary>
            [DllImport("CodeUtil2.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            public static extern int Code_GetDFUDevices(StringBuilder portNames, UInt32 length);

            /// <summary>
            /// Flashes the firmware files found in the folder into the reader on the port, reporting
            /// progress through the callback; blocks until it ends.
            /// </summary>
            [DllImport("CodeUtil2.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            public static extern int Code_PerformDFURecovery(StringBuilder comPort, StringBuilder fileDir, downloadProgressNotification progressCallback);
        }

        public class CodeDevice : IComparable<CodeDevice>
        {
            public Code_DeviceType type { get; set; }
            public Code_DeviceStatus status { get; set; }
            public string path { get; set; }
            /// <summary>
            /// Readers in VCOM vendor mode get a "V" prefix so they can be told apart from plain
            /// serial readers on the same path. The empty setter discards any assigned value.
            /// </summary>
            public string friendlyPath { get { return (type == ReaderMethods.Code_DeviceType.CodeDevice_UsbVcom) ? ("V" + path) : path; } set { } }
            public int devHandle { get; set; }
            /// <summary>
            /// Rebuilds the native handle from the stored int on every read, so the handle must fit
            /// in 32 bits to survive the round trip.
            /// </summary>
            public IntPtr devHandleptr { get { return new IntPtr(devHandle); } }
            public string name { get; set; }
            public string firmwareVersion { get; set; }
            public string prevfirmwareVersion { get; set; }
            public string SerialNumber { get; set; }
            public bool connected { get; set; }
            public bool imageUploading { get; set; }
            public bool isKeyboard { get; set; }
            public bool _firmwareUpdating { get; set; }
            public string ComPortSettings { get; set; }
            public SemaphoreSlim fwUpgradeSema { get; set; }
            public CodeFileDownloadStatus fwUpgradeStatus { get; set; }
            public int fwUpgradeProgress { get; set; }

            public CodeDevice(Code_DeviceType Type, string Path, int Devhandle)
            {
                type = Type;
                path = Path;
                devHandle = Devhandle;
                connected = false;
                // Starts with a count of zero, so a WaitAsync on it blocks until a firmware
                // progress callback releases it.
                fwUpgradeSema = new SemaphoreSlim(0);
                prevfirmwareVersion = "";
            }

            public int CompareTo(CodeDevice dev)
            {
                // Compares the port numbers after the first three characters of each path: for
                // "COM3" and "COM12" it compares 3 and 12 and returns -1, and equal numbers give 0.
                // Numbered paths come before the others, which are compared as text.
                bool numbered = Int32.TryParse(this.path.Length > 3 ? this.path.Substring(3) : string.Empty, out int port);
                bool devNumbered = Int32.TryParse(dev.path.Length > 3 ? dev.path.Substring(3) : string.Empty, out int devPort);
                if (numbered && devNumbered)
                {
                    return port.CompareTo(devPort);
                }

                if (numbered != devNumbered)
                {
                    return numbered ? -1 : 1;
                }

                return string.CompareOrdinal(this.path, dev.path);
            }
        };
    }

    public class SpecialCharsInfo
    {
        public SpecialCharTypes SpCharType;
        public string ValueStr;
        public string SpReplaceValueStr;
    }
}
