using System.Linq;
using Bravilio.Mvvm.Domain;
using Bravilio.Mvvm.Model;

namespace Bravilio.Mvvm.Device
{
    /// <summary>
    /// The device counts the splash screen asks for.
    /// </summary>
    public class DefaultDeviceFactory
    {
        /// <summary>
        /// The number of fake readers (FakeCodeDeviceCommObj) in USB keyboard mode.
        /// </summary>
        public int GetFakeItemsCommModeUSBKeyboardCount()
        {
            return FakeCodeDeviceCommObj.DevicesList.Values.Count(device => device.DeviceCommunicationType == CommunicationMode.UsbKeyboard);
        }
    }
}
