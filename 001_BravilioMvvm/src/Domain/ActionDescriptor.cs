namespace Bravilio.Mvvm.Domain
{
    /// <summary>
    /// Enumeration for qualifying the current event.
    /// </summary>
    public enum ActionDescriptor
    {
        /// <summary>
        /// The Upload Image is for a weightloader {not FIPS Compliant}
        /// </summary>
        [StringValue("Uploading Image ")]
        UploadingImage,
        /// <summary>
        /// The Upload Files is for a FIPS device
        /// </summary>
        [StringValue("Uploading File ")]
        UploadingFile,
        /// <summary>
        /// The Download Files is for a FIPS device
        /// </summary>
        [StringValue("Downloading File ")]
        DownloadingFile,
        /// <summary>
        /// The Terminal is for a FIPS device
        /// </summary>
        [StringValue("Connecting Through To Terminal")]
        Terminal,
        /// <summary>
        /// The create configuration is for a FIPS device
        /// </summary>
        [StringValue("Creating Configuration File")]
        Configuration,

        /// <summary>
        /// Use DLL to create Barcode
        /// </summary>
        [StringValue("Generating Barcode Image")]
        BarcodeCreation,

        /// <summary>
        /// The simple parsing was added for the FIPS Hardware.
        /// </summary>
        [StringValue("Parsing")]
        SimpleParsing,

        /// <summary>
        /// The data parsing is a FIPS Mobile.  It is a downloaded file (s) from the device
        /// </summary>
        [StringValue("Parsing")]
        DataParsing,
        /// <summary>
        /// The DLID Processing for Drivers License Parsing with Change ID
        /// </summary>
        [StringValue("Parsing")]
        DLIDProcessing,

        /// <summary>
        /// A reader was connected or reset; the state is not known yet.
        /// </summary>
        ConnectedReset,

        /// <summary>
        /// No action chosen yet.
        /// </summary>
        Unknown,
    }
}
