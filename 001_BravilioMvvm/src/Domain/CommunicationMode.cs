namespace Bravilio.Mvvm.Domain
{
    /// <summary>
    /// How a reader is connected; the type text of its device-list entry decides it.
    /// </summary>
    public enum CommunicationMode
    {
        None,
        UsbHid,
        UsbHidBaseStation,
        UsbHideBaseStationDevice,
        UsbKeyboard,
        UsbKeyboardBaseStation,
        SerialPort,
        SerialPort8200,
        UsbCDC,
        VcomPort
    }
}
