/*
 * Stands in for ICodeUtil2 in unit tests, with no device, native library or callback behind it.
 * Every method ignores its arguments and returns a fixed value: 0 for int results, string.Empty
 * for string results, and null from Init2. No callback passed in is ever invoked, so tests that
 * wait for device, data, image or download progress events receive none.
 */
using CodeCorp.CodeUtilSharp.Native.Legacy;
using System;

namespace Bravilio.Mvvm.Fake
{
    /// <summary>
    /// This class is to be used only for unit testing.
    /// </summary>
    class FakeCodeUtil2 : ICodeUtil2
    {
        /// <summary>
        /// All int-returning methods here return 0, so code that treats 0 as success sees every
        /// operation succeed.
        /// </summary>
        public int Init()
        {
            return 0;
        }

        /// <summary>
        /// Returns null instead of a disposable handle and never stores or calls
        /// deviceNotificationCallback, so no device arrival or removal is reported.
        /// </summary>
        public IDisposable Init2(Action<int, string> deviceNotificationCallback)
        {
            return null;
        }

        /// <summary>
        /// No file is read, progressCallback is never called and autoSwitch has no effect, so
        /// progress-reporting code gets no updates.
        /// </summary>
        public int DownloadFile(CodeUtil2DeviceHandle devHandle, string fileName, FileType fileType, DownloadProgressNotification progressCallback, bool autoSwitch = true)
        {
            return 0;
        }

        public int CloseDevice(IntPtr handle)
        {
            return 0;
        }

        public int OpenDevice(CodeUtil2DeviceHandle handle, Action<DataType, string> receiveDataCallback, Action<string, byte[], int> imageProgressCallback)
        {
            return 0;
        }

        public int SendCommand(IntPtr handle, string cmd)
        {
            return 0;
        }

        public int DestroyDevice(IntPtr handle)
        {
            return 0;
        }

        /// <summary>
        /// The version and info getters all return an empty string, so any parsing of their output
        /// sees no data.
        /// </summary>
        public string GetVersion()
        {
            return string.Empty;
        }

        public string GetVersionDate()
        {
            return string.Empty;
        }

        public int SwitchHidKeyboardToHidVendor(IntPtr devHandle)
        {
            return 0;
        }

        public int SetCommSettings(IntPtr handle, string settings)
        {
            return 0;
        }

        public string GetCommSettings(IntPtr devHandle)
        {
            return string.Empty;
        }

        public string GetReaderInfo(IntPtr handle)
        {
            return string.Empty;
        }

        public string GetReaderBtInfo(IntPtr handle)
        {
            return string.Empty;
        }

        public string GetBaseStationInfo(IntPtr handle)
        {
            return string.Empty;
        }

        public string GetBtBatteryInfo(IntPtr handle)
        {
            return string.Empty;
        }

        public int UploadFile(IntPtr handle, string fileName, byte[] buffer, DownloadProgressNotification progressCallback)
        {
            return 0;
        }

        public string GetFileList(IntPtr handle, string options)
        {
            return string.Empty;
        }

        public int EraseFile(IntPtr handle, string fileName)
        {
            return 0;
        }

        public int PerformDFU(IntPtr handle, string fileDir, DownloadProgressNotification progressCallback)
        {
            return 0;
        }

        public string GetDFUDevices()
        {
            return string.Empty;
        }

        public int PerformDFURecovery(string comPort, string fileDir, DownloadProgressNotification progressCallback)
        {
            return 0;
        }

        public int DownloadFirmware(IntPtr handle, string filename, DownloadProgressNotification progressCallback)
        {
            return 0;
        }

        /// <summary>
        /// Returns an empty result without calling the callback, so device discovery finds nothing.
        /// </summary>
        public string DetectDevices(Action<int, string> deviceNotificationCallback)
        {
            return string.Empty;
        }

        public string GetDeviceList()
        {
            return string.Empty;
        }

        public string GetVersionString()
        {
            return string.Empty;
        }
    }
}
