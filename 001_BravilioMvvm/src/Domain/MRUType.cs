namespace Bravilio.Mvvm.Domain
{
    /// <summary>
    /// The most recently used lists, each kept under its own registry subkey.
    /// </summary>
    public enum MRUType
    {
        MRUDownloadFiles,
        MRUTerminalCommands,
        MRUBarcodeFiles,
        MRUBarcodeStatements,
        MRUBarcodeOverrideCaption,
        MRUBarcodeFolder
    }
}
