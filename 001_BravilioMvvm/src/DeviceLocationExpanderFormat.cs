/*
 * Defines three formats, Suffix, SubFolder and Prefix, with the fixed values 0, 1 and 2.
 */
namespace Bravilio.Mvvm;

public enum DeviceLocationExpanderFormat
{
    Suffix = 0,
    SubFolder = 1,
    Prefix = 2
}
