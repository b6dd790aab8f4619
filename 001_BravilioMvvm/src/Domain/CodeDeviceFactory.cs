using System.Collections.Generic;
using System.Xml;

namespace Bravilio.Mvvm.Domain
{
    /// <summary>
    /// Creates the reader object for each device-list entry once, and keeps it under that entry.
    /// </summary>
    public class CodeDeviceFactory
    {
        /// <summary>
        /// Counts the readers created; TemplateCodeDevice numbers its stand-in serials from it.
        /// </summary>
        public static int temporalCounter;

        /// <summary>
        /// The readers created so far, keyed by their device-list entry.
        /// </summary>
        public static Dictionary<string, CodeDevice> GetDeviceCollection { get; } = new Dictionary<string, CodeDevice>();

        /// <summary>
        /// The reader for a device-list entry: the one made before, or a new CodeDevice, made a
        /// CodeDeviceFIPS when the reader reports a FIPS model. Null when the entry is no XML.
        /// </summary>
        public static ICodeDeviceComm GetCodeDeviceCommObj(string xmlKey, IDLGService dlgService)
        {
            lock (GetDeviceCollection)
            {
                if (GetDeviceCollection.TryGetValue(xmlKey, out CodeDevice device))
                {
                    return device;
                }

                try
                {
                    device = new CodeDevice(xmlKey, dlgService);
                }
                catch (XmlException)
                {
                    return null;
                }

                if (device.IsCR2700FIPS || device.IsBaseA271FIPS)
                {
                    // The FIPS reader opens the same handle again.
                    device.CloseDevice();
                    device = new CodeDeviceFIPS(device);
                }

                temporalCounter++;
                GetDeviceCollection[xmlKey] = device;
                return device;
            }
        }

        /// <summary>
        /// Forgets the reader of a device-list entry; the next request makes a new one.
        /// </summary>
        public static void RemoveCodeDeviceCommObj(string xmlKey)
        {
            lock (GetDeviceCollection)
            {
                GetDeviceCollection.Remove(xmlKey);
            }
        }
    }
}
