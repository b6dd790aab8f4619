using System.Windows;
using DVL = Bravilio.Mvvm.ViewModel;

namespace Bravilio.Mvvm.Domain;

/// <summary>
/// Information source for the upload image operation, any prvious operation can be removed to this data structure to encapsulate the information needed for a given perfomance
/// </summary>
public class UploadImageWorkItem
{
    /// <summary>
    /// Instance initialize constructor.
    /// </summary>
    /// <param name="reader">The reader that the image will be sent to.</param>
    /// <param name="compressionLevel">The compression level to use when compressing the image.</param>
    public UploadImageWorkItem(CodeDevice reader, int compressionLevel)
    {
        // Stored as given; a null reader is not rejected here.
        Reader = reader;
        // No range is enforced on the level.
        CompressionLevel = compressionLevel;
    }
    /// <summary>
    /// The reader that the image will be sent to.
    /// </summary>
    /// <inheritdoc cref="CodeDevice"/>
    public CodeDevice Reader { get; set; }
    /// <summary>
    /// Compression Level, must be set.
    /// </summary>
    public int CompressionLevel { get; set; }
}
