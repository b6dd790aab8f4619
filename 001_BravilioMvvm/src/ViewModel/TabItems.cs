namespace Bravilio.Mvvm.ViewModel
{
    /// <summary>
    /// The tabs of the main window. CodeDeviceViewModel converts a tab to its CurrentAction by
    /// number, so the tabs stand in the order of the leading CurrentAction members.
    /// </summary>
    public enum TabItems
    {
        DownloadTab,
        DataParseTab,
        SimpleParseTab,
        UploadImageTab,
        FileUploadTab,
        DeviceManagerTab
    }
}
