/*
 * Holds static state for the data-parsing view: two button references whose IsEnabled flags are
 * exposed read-only, a selection flag, a selected index and a SimpleParsing instance.
 * DataParsingDeviceChanged enables both buttons together only when an 8200 device is selected, the
 * index lies within the given count and the device has a file system. In every other case both
 * buttons are disabled.
 */
using System.Windows.Controls;
using ResourceLibrary.LocalResources;

namespace Bravilio.Mvvm.Domain;

public static class ParsingManager
{
    private static Button DataParseGetStngsFromReader;
    private static Button DataParseSendStngsToReader;

    public static bool Dev8200Selected { get; private set; } = false;
    public static bool EnabledStateDataParseGetStngsFromReader { get => DataParseGetStngsFromReader.IsEnabled; }
    public static bool EnabledStateDataParseSendStngsToReader { get => DataParseSendStngsToReader.IsEnabled; }
    public static int DevSelectedIndex { get; private set; } = default;

    static SimpleParsing simpleParser = new SimpleParsing();

    public static void DataParsingDeviceChanged(CodeDevice device, int count)
    {
        var deviceName = device == null ? string.Empty : device.DeviceName;
        var deviceSNumber = device == null ? string.Empty : device.SerialNumber;
        // A null device returns early, leaving both buttons in whatever state they already had.
        if (device == null)
        {
            return;
        }

        // Example: with count 3, index 3 fails the range check and disables both buttons even when
        // the flag is set.
        if ((Dev8200Selected.Equals(true)) && DevSelectedIndex >= 0 && DevSelectedIndex < count)
        {
            if (!(DP82xUtility.HasFileSystem(device)))
            {
                DataParseGetStngsFromReader.IsEnabled = false;
                DataParseSendStngsToReader.IsEnabled = false;
                return;
            }
            DataParseGetStngsFromReader.IsEnabled = true;
            DataParseSendStngsToReader.IsEnabled = true;
        }
        else
        {
            DataParseGetStngsFromReader.IsEnabled = false;
            DataParseSendStngsToReader.IsEnabled = false;
        }
        return;
    }
}
