namespace Bravilio.Mvvm.Domain
{
    /// <summary>
    /// Tells that the connected hardware changed.
    /// </summary>
    /// <param name="hardwareXml">The device list, with its CodeDevices8200 root.</param>
    /// <param name="callbackInvoke">True when a hardware notification, not the first scan, calls.</param>
    public delegate void UpdateHardware(string hardwareXml, bool callbackInvoke);
}
