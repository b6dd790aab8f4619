/*
 * Lists two configuration tab items, numbered 0 and 1 by default.
 */
namespace Bravilio.Mvvm.Domain;

public enum ConfigTabItems
{
    configDifferenceFrmDefault,
    configOutputTextFormat
}
