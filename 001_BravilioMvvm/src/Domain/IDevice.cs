namespace Bravilio.Mvvm.Domain
{
    /// <summary>
    /// A reader as the operations on it see it: identified by its serial number, with a status text.
    /// </summary>
    public interface IDevice
    {
        string SerialNumber { get; set; }

        string Status { get; set; }

        DeviceStatusOptions DeviceStatus { get; set; }
    }
}
