namespace Bravilio.Mvvm.Domain
{
    /// <summary>
    /// What a reader is doing; the status bar shows one text per value.
    /// </summary>
    public enum DeviceStatusOptions
    {
        Ready,
        DownloadingFile,
        DownloadingConfiguration,
        InstallingFile,
        Rebooting,
        FailedFileDownload,
        SuccessfulFileDownload,
        UploadingFile,
        SuccessfulFileUpload,
        UploadingImage,
        UploadingConfiguration,
        NotUsed,
        TerminalConnected
    }
}
