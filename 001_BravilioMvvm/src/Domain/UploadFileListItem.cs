using System;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Bravilio.Mvvm.Domain;

/// <summary>
/// Container for settings related to items in the file list.
/// </summary>
public class UploadFileListItem
{
    /// <summary>
    /// Size, time and revision are set only by the four-argument constructor. The one-argument form
    /// leaves them null.
    /// </summary>
    private readonly string _fileSize;
    private readonly string _fileTime;
    private readonly string _fileRevision;
    private string _fileName;
    private string _fileType;
    private bool _isChecked;

    /// <summary>
    /// Constructs a UploadFileListItem. This version does not use any SDK commands to get the attributes,
    /// it is used to paint the file list item label during drag and drop. FileSize, FileType and QTime
    /// are omitted.
    /// </summary>
    /// <param name="fileName">FileName string.</param>
    public UploadFileListItem(string fileName)
    {
        _isChecked = false;
        _fileName = fileName;
        // The type is the text after the last dot, so "logo.jpg" gives "jpg" and "README" gives
        // "README". A null name throws here.
        if (!fileName.Equals(string.Empty))
            _fileType = fileName.Split('.').Last();
        else
            _fileType = "";
    }

    /// <summary>
    /// Constructs a UploadFileListItem. This version uses SDK commands to get the attributes,
    /// it is used after the DataPlus SDK has been interrogated for the file attributes. All of
    /// ctor fields are used with image easy selection in the FilesDownloadUpload file dialog when
    /// more than just the file name is displayed. The other field values are used to sort in
    /// the ListView.
    /// </summary>
    /// <param name="fileName">FileName string.</param>
    /// <param name="fileSize">FileSize string.</param>
    /// <param name="fileTime">File Timestamp string.</param>
    /// <param name="fileRevision">File revision string.</param>
    public UploadFileListItem(string fileName, string fileSize, string fileTime, string fileRevision)
    {
        _isChecked = false;
        _fileName = fileName;
        _fileSize = fileSize;
        _fileTime = fileTime;
        _fileRevision = fileRevision;
        if (!fileName.Equals(string.Empty))
            _fileType = fileName.Split('.').Last();
        else
            _fileType = "";
    }

    /// <summary>
    /// The ICON for a file item contained in the FilesDownloadUpload file selection dialog/window.
    /// Easy images.
    /// </summary>
    public ImageSource Icon
    {
        get
        {
            // This could use the associate handler for the extension, but at this low abstraction
            // level and limited need we'll just do some file compares.
            var fileExt = System.IO.Path.GetExtension(_fileName).ToLower();
            // A new BitmapImage is created on every read of Icon.
            if (fileExt == ".jpg" || fileExt == ".pgm")
                return new BitmapImage(new Uri(@"pack://application:,,,/Images/Image_File.png"));
            if (fileExt == ".js")
                return new BitmapImage(new Uri(@"pack://application:,,,/Images/Script_File.png"));
            return new BitmapImage(new Uri(@"pack://application:,,,/Images/Generic_Document.png"));
        }
    }

    public string FileName => _fileName;

    public string FileSize => _fileSize;

    public string FileType => _fileType;

    /// <summary>
    /// This raises no change event, so bindings do not see changes made in code.
    /// </summary>
    public bool IsChecked
    {
        get => _isChecked;
        set => _isChecked = value;
    }

    /// <summary>
    /// Modification time of the file being display in the list. This time comes from the reader
    /// and is in UTC. We need to convert it to local time to show end user.
    /// </summary>
    public string FileDateTime
    {
        get
        {
            DateTime temp;
            // A missing or unparsable time gives an empty string instead of an error. Parsing uses
            // the current culture.
            if (!DateTime.TryParse(_fileTime, out temp))
                return string.Empty;
            // A time without zone information parses as Unspecified, and ToLocalTime treats that
            // as UTC.
            return temp.ToLocalTime().ToString(System.Globalization.CultureInfo.CurrentCulture);
        }
    }

    /// <summary>
    /// Reader "revision" of the file being display in the list.
    /// </summary>
    public string FileRevision => _fileRevision;
}
