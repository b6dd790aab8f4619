using System.Collections;

namespace Bravilio.Mvvm.Domain;

/// <summary>
/// Encapsulates the baggage for a background worker to to transfer files to a data 
/// collection device.
/// </summary>
public class UploadFileWorkItem
{
    /// <summary>
    /// Constructs a UploadFileWorkItem.
    /// </summary>
    /// <param name="reader">Connected Reader.</param>
    /// <param name="fileNames">Collection of file names that need to be uploaded.</param>
    /// <param name="targetLocation">String containing the location where the file will be uploaded, on the reader.</param>
    public UploadFileWorkItem(
        CodeDevice reader,
        IList fileNames,
        string targetLocation)
    {
        // The values are stored as given, with no null checks. FileNames is kept by reference, so
        // later changes to that list are seen through this item.
        Reader = reader;
        FileNames = fileNames;
        TargetLocation = targetLocation;
    }

    /// <summary>
    /// Reader that is being used to transfer the file to.
    /// </summary>
    public CodeDevice Reader { get; set; }

    /// <summary>
    /// Collection of file names that need to be transfered.
    /// </summary>
    public IList FileNames { get; set; }

    /// <summary>
    /// Location where the file will be uploaded on the reader.
    /// </summary>
    public string TargetLocation { get; set; }
}
