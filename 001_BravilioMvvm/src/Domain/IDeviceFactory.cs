namespace Bravilio.Mvvm.Domain;

/// <summary>
/// One method per reader model; Other takes a code for models that have no dedicated method.
/// </summary>
public interface IDeviceFactory
{
    IDevice CR1100();
    IDevice CR1500();
    IDevice CR2700();
    IDevice CR8200();
    IDevice CR950();
    IDevice CR5200();
    IDevice CR806x();
    IDevice CR807x();
    IDevice Reader();
    IDevice Dongle();
    IDevice BaseA271();
    IDevice Other(string code);     // used to search for information about a device
}
