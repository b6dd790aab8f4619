/*
 * Wraps the native CodeUtil2 library to get the connected readers as XML and to pass device
 * changes on to a handler. The constructor registers the change callback, then reads the current
 * list; that read and each later notification store the text in the shared xml field, after
 * escaping "&" and renaming the "CodeDevices" element. CurrentHardware and UpdateComPorts both
 * return that stored text. Notifications reach OnHardwareChange on the thread that created the
 * object, and the finalizer shuts the library down.
 */
using System;
using System.Linq;
using System.Text;

namespace Bravilio.Mvvm.Domain
{
    public class HardwareDetector
    {
        public class NativeMethods
        {
            public delegate void HWChange(int status, System.Text.StringBuilder deviceList, uint deviceListLength);

            [System.Runtime.InteropServices.DllImport("CodeUtil2.dll")]
            public static extern int Code_Init();
            [System.Runtime.InteropServices.DllImport("CodeUtil2.dll")]
            public static extern int Code_Init2(HWChange handler);

            [System.Runtime.InteropServices.DllImport("CodeUtil2.dll")]
            public static extern int Code_UnInit();
            public delegate void deviceNotification(int status, System.Text.StringBuilder xmlString, uint xmlStringLength);

            [System.Runtime.InteropServices.DllImport("CodeUtil2.dll")]
            public static extern int Code_DetectDevices(System.Text.StringBuilder xmlString, uint xmlStringLength,
                                                 deviceNotification deviceNotificationCallback);


            [System.Runtime.InteropServices.DllImport("CodeUtil2.dll")]
            public static extern int Code_GetDeviceList(System.Text.StringBuilder buffer, uint bufferSize);
            [System.Runtime.InteropServices.DllImport("CodeUtil2.dll")]
            public static extern int Code_GetUSBSerialPortCount();
        }

        private string xml;

        /// <summary>
        /// Kept in a field so the delegate handed to native code stays referenced and is not
        /// collected while the library may still call it.
        /// </summary>
        private NativeMethods.HWChange _hwChangeHandler;

        public HardwareDetector()
        {
            _hwChangeHandler = _receiveDeviceNotification;
            NativeMethods.Code_Init2(_hwChangeHandler);

            // The builder's capacity, 16384, is passed as the buffer size, which is the most the
            // native call is told it may write.
            StringBuilder sb = new StringBuilder(16384);
            NativeMethods.Code_GetDeviceList(sb, (uint)sb.Capacity);
            xml = sb.ToString();
            // Turning each "&" into "&amp;" lets the text be parsed as XML, so "A&B" becomes
            // "A&amp;B".
            if (xml.Contains("&"))
            {
                xml = xml.Replace("&", "&amp;");
            }
            if (xml.Contains("CodeDevices"))
            {
                xml = xml.Replace("CodeDevices", "CodeDevices8200");
            }
        }

        /// <summary>
        /// Runs on the finalizer thread at a time the garbage collector picks, not when the object
        /// stops being used.
        /// </summary>
        ~HardwareDetector()
        {
            NativeMethods.Code_UnInit();
        }

        public UpdateHardware OnHardwareChange { get; set; }

        /// <summary>
        /// The text is copied through a builder, so the result always equals the stored xml;
        /// UpdateComPorts returns the same text.
        /// </summary>
        public string CurrentHardware
        {
            get
            {
                StringBuilder sb = new StringBuilder(65536);
                sb.Append(xml);
                return sb.ToString();
            }
        }

        public string UpdateComPorts()
        {
            StringBuilder sb = new StringBuilder(65536);
            sb.Append(xml);
            return sb.ToString();
        }

        private int currentlySelectedPort = 255;
        /// <summary>
        /// Stores the port number and returns true in every case.
        /// </summary>
        public bool ChangePortNumber(int newPortNumber)
        {
            currentlySelectedPort = newPortNumber;
            return true;
        }

        public bool ResetModemFromVcomBulk()
        {
            bool retValue = true;
            // Asks for detection with an empty, zero-length buffer and the notification method as
            // callback; a return of 0 gives false, any other value true.
            var val = NativeMethods.Code_DetectDevices(new StringBuilder(), 0,
                                                 _receiveDeviceNotification);
            if (val == 0)
            {
                retValue = false;
            }
            return retValue;
        }

        /// <summary>
        /// Captured when the object is built, so notifications are sent on to the constructing
        /// thread.
        /// </summary>
        private System.Windows.Threading.Dispatcher dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

        public void _receiveDeviceNotification(int status, System.Text.StringBuilder xmlString, uint xmlStringLength)
        {
            xml = xmlString.ToString();
            if (xml.Contains("&"))
            {
                xml = xml.Replace("&", "&amp;");
            }

            if (xml.Contains("CodeDevices"))
            {
                xml = xml.Replace("CodeDevices", "CodeDevices8200");
            }

            if (OnHardwareChange != null)
            {
                // On the dispatcher's own thread the handler runs at once; otherwise Invoke blocks
                // the calling thread until the handler has finished there.
                if (dispatcher.CheckAccess())
                {
                    OnHardwareChange(CurrentHardware, true);
                }
                else
                {
                    dispatcher.Invoke(
                        new Action(
                            () =>
                            {
                                OnHardwareChange(CurrentHardware, true);
                            }));
                }

            }
        }

        /// <summary>
        /// Sends one analytics event for each value that is not null, and the connection type
        /// always. The firmware event uses the first word of DeviceName, so "X 1" with version
        /// "2.0" gives "X_2.0". Any exception is reported as a crash instead of being thrown to the
        /// caller.
        /// </summary>
        public void TrackAnalyticDeviceConnected(CodeDevice deviceToTrack)
        {
            try
            {
                if (deviceToTrack.ModelName != null)
                {
                    AnalyticsHelper.AnalyticsHelper.TrackEvent("Device", "Model_Version", deviceToTrack.ModelName + "_" + deviceToTrack.HardwareVersion);
                }
                if (deviceToTrack.ApplicationFirmwareVersion != null)
                {
                    AnalyticsHelper.AnalyticsHelper.TrackEvent("Device", "Firmware", deviceToTrack.DeviceName.Split(' ').First() + "_" + deviceToTrack.ApplicationFirmwareVersion);
                }
                if (deviceToTrack.SerialNumber != null)
                {
                    AnalyticsHelper.AnalyticsHelper.TrackEvent("Device", "Serial Number", deviceToTrack.SerialNumber);
                }
                if (deviceToTrack.DecoderVersion != null)
                {
                    AnalyticsHelper.AnalyticsHelper.TrackEvent("Device", "Decoder Version", "cd(" + deviceToTrack.DecoderVersion.ToString() + ")");
                }
                AnalyticsHelper.AnalyticsHelper.TrackEvent("Device", "Connection Type", deviceToTrack.DeviceType.ToString());
            }
            catch (Exception ex)
            {
                AnalyticsHelper.AnalyticsHelper.TrackCrash(ex);
            }
        }
    }
}
