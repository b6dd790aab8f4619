/*
 * Gives the same three format names and values as the root-namespace enum, with int as the stated
 * underlying type.
 */
namespace Bravilio.Mvvm.Domain;

public enum DeviceCodeOptionsExpanderFormat : int
{
    Suffix = 0,
    SubFolder = 1,
    Prefix = 2
}
