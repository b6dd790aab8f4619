/*
 * Assigns fixed integer codes to device kinds. Unknown is -1 and the rest run from 0 to 19, with
 * the CodeDevice_ names at 11 to 16.
 */
namespace Bravilio.Mvvm.Domain;

public enum DeviceType
{
    Unknown = -1,
    BaseA271 = 0, 
    Dongle = 1, 
    CR2700 = 2,
    CR950 = 3,
    CR1500 = 4,
    CR1100 = 5,  
    CR8200 = 6,
    CR5200 = 7,
    CR806x = 8,
    CR807x = 9,
    Reader = 10,
    CodeDevice_Serial = 11,
    CodeDevice_UsbKbBaseStation = 12,
    CodeDevice_UsbVendor = 13,
    CodeDevice_UsbBaseStation = 14,
    CodeDevice_UsbVcom = 15,
    CodeDevice_UsbKeyboard = 16,
    BaseA271FIPS = 17,
    CR2700FIPS = 18,
    BaseA275 = 19
}
