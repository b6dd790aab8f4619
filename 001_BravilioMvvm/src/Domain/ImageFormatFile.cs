using System;
using System.IO;

namespace Bravilio.Mvvm.Domain
{
    /// <summary>
    /// This class was designed to closely fulfill certain capabilities as in to define what is required(if any) when
    /// * The Image Format is already present in the value types of System.Drawing.Imaging
    /// * However, the logic is a simple but partial method to bring things back, or reuse at least a formatting method to store the image information in RAW|PGM|BMP|JPG formats
    /// * Think of this as a manual(though visual) way of formatting images or image data and then being able to save to any one format(convert - no -... extract) to any of the available formats
    /// * This class also defines 2 other minor valuables that are simple in context but are important
    ///   * One is th path to the folder that is setup, the second returns an array of bytes pre-defined for a JPG formatted pattern
    /// </summary>
    public class ImageFormatFile : IDisposable, IImageFormatFile
    {
        /// <summary>
        /// byte array pre-defined for the header pattern of a JPG formatted file
        /// </summary>
        public static readonly byte[] ImageFormatJPG = new byte[8] { 0xFF, 0xD8, 0xFF, 0xE0, 0x00, 0x10, 0x4A, 0x46 };

        /// <summary>
        /// This creates a easy backing storage format and location to place temporary file contents
        /// </summary>
        public static readonly string pathFolderApplicationData =
            Path.GetDirectoryName(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)) + "\\Local\\CortexTools3";

        /// <summary>
        /// Field that provide the max values for a default allocation method
        /// </summary>
        protected static readonly long MAXBYTEARRAYMAX = Int32.MaxValue - 1;
        #region Data backing

        /// <summary>
        /// store image buffer - just in records in memory - very volatile in nature
        /// </summary>
        static byte[] _lastImage = new byte[0];

        /// <summary>
        /// contents of the published file so far
        /// </summary>
        byte[] contents = new byte[0];
        #endregion Data backing

        /// <summary>
        /// current input buffered contents with new image appened now
        /// </summary>
        byte[] currentBuffer = new byte[0];

        /// <summary>
        /// boolean validator state status - this determines if the operation between types are really done for appending files
        /// </summary>
        bool disposedValue;
        /// <summary>
        /// is the upload to the file done
        /// </summary>
        bool fileDoneUploading;

        /// <summary>
        /// new instance of imager compression level when setting is dynamically allowed
        /// </summary>
        int compressionLevel;

        /// <summary>
        /// current value of supported Enum formats for image formats to use
        /// </summary>
        ImageFormat imageCurrentFormat = ImageFormat.Jpg;

        /// <summary>
        /// holds onto the last successfully generated image format
        /// </summary>
        ImageFormat _lastImageFormat = ImageFormat.Jpg;

        /// <summary>
        /// current new format extended upon in image format string file type
        /// </summary>
        string imageFormatDefault = "Jpg";

        /// <summary>
        /// last generated annotation - string will carry the path and name with path of the current new file
        /// </summary>
        string _lastImageAnnotation = String.Empty;

        /// <summary>
        /// current file name
        /// </summary>
        string temporaryFileName = "C:\\temp.jpg";

        /// <summary>
        /// this is a big image, so let's see how this goes.. at least 4MB of image size or more
        /// </summary>
        private long defaultSizeLength = 4194304;

        /// <summary>
        /// default constructor
        /// </summary>
        public ImageFormatFile()
        {
            #region setup and create image downloads folder if nessasary for preservation
            // step 1 - set up the application data folder for the users
            // version - which contains images and files and image files for retrieval
            if (!Directory.Exists(pathFolderApplicationData))
            {
                // Only the default and string constructors create the folder; every later path
                // built from pathFolderApplicationData assumes it exists.
                Directory.CreateDirectory(pathFolderApplicationData);
            }
            #endregion

            // The folder path is lower-cased here, so FileName can differ in case from
            // pathFolderApplicationData even though both name the same folder on Windows.
            temporaryFileName = ImageFormatFile.pathFolderApplicationData.ToLowerInvariant() + "\\temp.jpg";
        }

        /// <summary>
        /// constructor
        /// </summary>
        public ImageFormatFile(string newFormat)
        {
            #region update format definition
            // A null newFormat throws here. Matching is case-sensitive, so "jpg" is not treated as
            // the default "Jpg" and goes through Enum.TryParse instead.
            if (!newFormat.Equals(imageFormatDefault))
            {
                imageFormatDefault = newFormat;

                // A failed parse leaves imageCurrentFormat at default(ImageFormat), so Unknown is
                // set explicitly. Numeric strings such as "7" parse successfully even when they
                // match no named value.
                if (!Enum.TryParse<ImageFormat>(imageFormatDefault, out imageCurrentFormat))
                {
                    imageFormatDefault = "UNKNOWN";
                    imageCurrentFormat = ImageFormat.Unknown;
                }
            }
            #endregion

            #region setup and create image downloads folder if nessasary for preservation
            // step 1 - set up the application data folder for the users
            // version - which contains images and files and image files for retrieval
            if (!Directory.Exists(pathFolderApplicationData))
            {
                Directory.CreateDirectory(pathFolderApplicationData);
            }
            #endregion

            // set the filename in a temporary value
            temporaryFileName = ImageFormatFile.pathFolderApplicationData.ToLowerInvariant() + "\\temp." + newFormat.ToLowerInvariant();

            // set the image data - set as default file format
            currentBuffer = new byte[0];
        }

        /// <summary>
        /// implicit
        /// </summary>
        /// <param name="versionFormat"> the current internal param </param>
        /// <returns> the current format </returns>
        public static implicit operator ImageFormat(ImageFormatFile versionFormat)
        {
            #region explicit method to extract typed value

            // A null instance throws NullReferenceException on conversion; there is no fallback
            // format.
            return versionFormat.ImageCurrentFormat;

            #endregion
        }

        #region Definitions

        /// <summary>
        /// contents of the buffer are held here until it is saved to file. <p/>
        /// Only upon saving the file(saving the buffer) to file does the buffer clear out (retaining the last dowloaded image for whatever purpose is required)
        /// </summary>
        public byte[] BufferedContent
        {
            get
            {
                return currentBuffer;
            }
            set
            {
                // A null value is stored as an empty array so that Length checks elsewhere never
                // need a null test.
                if (value == null)
                    currentBuffer = new byte[0];
                else
                    currentBuffer = value;
            }
        }

        /// <summary>
        /// compression control level value
        /// </summary>
        public int CompressionLevel { get => compressionLevel; set => compressionLevel = value; }

        /// <summary>
        /// type of file defined using the string path{leading to this file - where or in which location}, then the filename - then the extension - defined in <see cref="ImageFormat"/>
        /// </summary>
        public ImageFormat ImageCurrentFormat { get => imageCurrentFormat; set => imageCurrentFormat = value; }

        /// <summary>
        /// file name and path of the file - if defined elsewhere<p/>
        /// * if the method SaveAllToFile is left with the Empty String(and used) the Image wil be Saved To the system temp folder<p/>
        /// * this value is implicitly changed if you don't set this in code by hand - the method <see cref="SaveAllToFile(byte[], ImageFormat, string, string)"/> will create a new folder if <see cref="SaveAllToFile(byte[], ImageFormat, string, string)"/><p/>
        /// * is called and does not exist and then the local variable this field or property will be modified automagically for you with the properly formatted file path and file name and file extension - for the image<p/>
        /// </summary>
        public string FileName{ get => temporaryFileName; set => temporaryFileName = value; }

        /// <summary>
        /// last image that was delivered and successfully uploaded. This array is not empty unless it has a contents
        /// </summary>
        public byte[] LastImage { get => _lastImage; set { if (value.Length != 0) _lastImage = value; } }

        /// <summary>
        /// keeps a copy of the last generated format type that was used to format the buffer
        /// </summary>
        public ImageFormat LastImageFormat { get => _lastImageFormat; set => _lastImageFormat = value; }

        /// <summary>
        /// is the upload to a specific file and completed or done?
        /// </summary>
        public bool FileUploadCompletedStatusAlsoDone { get => fileDoneUploading; set => fileDoneUploading = value; }

        /// <summary>
        /// created and set the image annotation from the method string parsed and set once <see cref="SaveAllToFile(byte[], ImageFormat, string, string)"/> is called
        /// </summary>
        public string CurrentImageAnnotation { get; set; }

        /// <summary>
        /// holds onto the last successfully generated image formatted for the specific annotation
        /// </summary>
        public string LastImageAnnotation { get => _lastImageAnnotation; set => _lastImageAnnotation = value; }

        /// <summary>
        /// contents of the published file so far
        /// </summary>
        public byte[] Contents => contents;
        #endregion Definitions

        /// <summary>
        /// dispose of all cleared objects at once
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// full and complete creation of the image. This will complete the writing of the file from the image buffered content.<p/>
        /// this will also overwrite an existing file in the same location where
        /// </summary>
        /// <param name="imgdata">image contents to be done</param>
        /// <param name="path">path with the filename having the extension type</param>
        /// <param name="imageFormat">fomat of image required render internally by bitmap</param>
        /// <returns>containing path and file name of the generated file</returns>
        public string SaveNewFileExtensionAllToFile(byte[] imgdata, string path, ImageFormat imageFormat)
        {
            #region remove if Double-Assign CheckBox

            // Paths of 10 characters or fewer skip the extension swap and go straight to the
            // format switch. The swap assumes a three-letter extension: "c:\\a\\b.jpg" with Bmp
            // becomes "c:\\a\\b.Bmp".
            if ((path != null && path.Length > 10))
            {
                path = path.Substring(0, path.Length - 3) + imageFormat.ToString();

                // Writing through this shortcut happens only when the renamed file is new. An
                // existing file falls through to the append path in AppendImageToFile.
                if (!File.Exists(path))
                {
                    temporaryFileName = path;// default - otherwise don't do this
                    temporaryFileName = WritingByteArrayToFile(imgdata, path);
                    return temporaryFileName;
                }
            }
            #endregion

            this.imageFormatDefault = imageFormat.ToString();
            string returnPath = path;

            switch (imageFormat)
            {
                case ImageFormat.Bmp:
                    returnPath = this.SaveToFileAsBMP_DoneFormatting(imgdata, path);
                    break;
                case ImageFormat.Pgm:
                    returnPath = this.SaveToFileAsPGM_DoneFormatting(imgdata, path);
                    break;
                case ImageFormat.Jpg:
                    returnPath = this.SaveToFileAsJPG_DoneFormatting(imgdata, path);
                    break;

                case ImageFormat.Raw:
                    returnPath = this.SaveToFileAsRAW_DoneFormatting(imgdata, path);
                    break;
                case ImageFormat.Unknown:
                    returnPath = this.SaveToFileAsRAW_DoneFormatting(imgdata, path);
                    break;
            }
            return returnPath;
        }

        /// <summary>
        /// appends image to file based through the buffer to one file each time to the size of the buffer length<p/>
        /// only considers adding onto the image byte data of the newly created or designated file<p/>
        /// the image data is then added on and appended to the end until it is auto saved when complete the whole image<p/>
        /// after the image is saved the buffer is then dumped and soon wiped clean automatically for the next image data to be valid to the design type of image format
        /// </summary>
        /// <param name="imgdata">image content byte array for the re-constructed image</param>
        /// <param name="createdFilePath">created file path and filename </param>
        /// <param name="useNewFilename">should the file be save as the new filename or to the old file?</param>
        /// <returns>value of the file name being returned</returns>
        public string AppendImageToFile(byte[] imgdata, string createdFilePath, bool useNewFilename = false)
        {
            #region append new image to existing contents
            if (imgdata == null)
                imgdata = new byte[0];

            // A chunk that repeats the current buffer byte for byte is not appended; the else
            // branch below handles it instead. A chunk of 0 bytes changes nothing.
            if (imgdata.Length != 0 && !imgdata.AsSpan().SequenceEqual(currentBuffer))
            {
                // Appending copies every byte through the enumerator. For example, a 4 MB buffer
                // plus a 1 KB chunk costs 4,195,328 single-byte copies per call.
                ByteAppend<byte> appending = new ByteAppend<byte>();

                appending.Add(currentBuffer);
                appending.Add(imgdata);

                /*
                 * do not save the file with new filename, when in append mode
                */

                #region aaa

                if ((currentBuffer.Length + imgdata.Length) > MAXBYTEARRAYMAX)
                {
                    // An empty return signals an overflow, and currentBuffer keeps its earlier
                    // contents because the early return skips the clear at the end.
                    return String.Empty;
                }

                // Count is the sum of both array lengths, so the new array exactly fits the
                // enumerated bytes.
                var lastFileData = appending; var i = 0;
                var cumulativeImageByteArray = new byte[lastFileData.Count];

                foreach (var byt in lastFileData)
                {
                    cumulativeImageByteArray[i] = byt;
                    i++;
                }

                currentBuffer = cumulativeImageByteArray;
                #endregion aaa
            }

            else if (imgdata.Length != 0)
            {
                /**
                 * block this specific case, when a file is to append with no change in data
                */
                useNewFilename = true;
            }
            #endregion append new image to exisitng contents

            #region conditions split
            #region condition A status true only
            // The whole accumulated buffer overwrites the existing file rather than appending to
            // it on disk.
            if (File.Exists(createdFilePath) == true && useNewFilename == false)
            {

                this.imageFormatDefault = imageCurrentFormat.ToString();
                this.temporaryFileName = createdFilePath.ToLowerInvariant();
                temporaryFileName = WritingByteArrayToFile(currentBuffer, this.temporaryFileName);
            }
            #endregion condition A status true only

            #region condition B status true only
            else if (useNewFilename == true)
            {
                // just wanna create something that's new
                temporaryFileName = this.SaveAllToFile(imgdata, imageCurrentFormat).ToLowerInvariant();
            }
            #endregion condition B status true only

            #region condition C status true only
            else if (!String.IsNullOrEmpty(createdFilePath))
            {
                // do it the old way +, or default direction
                // default action is to append to this file?
                this.temporaryFileName = WritingByteArrayToFile(currentBuffer, createdFilePath);
            }
            #endregion condition C status true only

            #endregion conditions split
            // The buffer is cleared on every path, so the next call starts an empty accumulation.
            // This includes the case where no file path is given, which writes nothing.
            currentBuffer = new byte[0];
            return temporaryFileName;
        }

        /// <summary>
        /// creation and formatting options for the operation to write the file.
        /// this will also overwrite an existing file in the same location where
        /// </summary>
        /// <param name="imgdata">passed in image contents</param>
        /// <param name="imageFormat">the current format type to output as</param>
        /// <param name="path">currently designated patch(or where to store the final file)</param>
        /// <param name="basefileName">base name of the file - up to the ".ext"(this is usually made up from the current GUID only)</param>
        /// <returns>containing path and file name of the generated file</returns>
        public string SaveAllToFile(
            byte[] imgdata,
            ImageFormat imageFormat,
            string path = null,
            string basefileName = null)
        {
            #region create and setup all filenames with extensions for the appropriate writing methods

            // Both null and empty path fall back to the system temp folder, so the application
            // data branch of GetSaveFilename is never reached from here.
            string defaultPath = path == null || string.IsNullOrEmpty(path) ? System.IO.Path.GetTempPath() : path;
            // A fresh GUID name makes a collision with an existing file unlikely when no base name
            // is given.
            string _fileName = !string.IsNullOrEmpty(basefileName) ? basefileName : System.Guid.NewGuid().ToString();
            string extFile = imageFormat switch
            {
                ImageFormat.Bmp => ".bmp",
                ImageFormat.Jpg => ".jpg",
                ImageFormat.Pgm => ".pgm",
                ImageFormat.Raw => ".raw",
                ImageFormat.Unknown => ".raw",
                _ => ".raw",
            };

            // The extension is attached to the base name here. GetSaveFilename then adds its own
            // suffix, giving names such as "x.jpg0Jpg" when "x.jpg" already exists.
            _fileName += extFile;
             #endregion create and setup all filenames with extensions for the appropriate writing methods
            this.imageFormatDefault = imageFormat.ToString();
            return CreateImageToFile(imgdata, defaultPath, _fileName, imageFormat);
        }

        /// <summary>
        /// <para>returns a filename and creates the directory where the file name will be saved to.</para>
        /// <para>uses the parameters provided along with internal environment settings and values to predict whether the file already exists in the save location and if so, what a linearly increased value is to store to.</para>
        /// <para>each time a file exists, it appends a higher degree of numbered value to the method of storage so that the number in the value string will reference the number of files stored in the list.
        ///  0 is the default unless saveLocation does exists ;
        ///  1 then indicates that one file has already been saved ; 2 two files have been saved and the file name with the appropriate number is returned based on the value of the number of files presented in storage ; and so on.. this is a simple yet complex combination of factors to compute from and your file name string is returned to you on calling this method from within the solution.
        /// </para>
        /// </summary>
        /// <param name="fileExt">the file extension desired!! for the file name to be saved</param>
        /// <param name="saveLocation">locaton of the intended file to be saved at - this method will ensure that the folder location is created should the folder path be non-existent</param>
        /// <param name="fileName">name of the file</param>
        /// <returns>a fully qualified filename with location stored locally, where the file will be saved to - this is the return value only!</returns>
        protected string GetSaveFilename(
            string fileExt, // extension of the file (probably later be a combo of other formats)
            string saveLocation, // if empty, the application data folder is used
            string fileName) // filename of the file
        {
            // The application data branch starts numbering at 1 and returns the first number
            // probed that names no existing file: if "a1" exists and "a2" does not, num ends at 2.
            int num = 1;
            string maxPath = saveLocation + "\\" + fileName;

            if (String.Empty.Equals(saveLocation)) // no folder coming in - use the application data folder
            {
                while (File.Exists(ImageFormatFile.pathFolderApplicationData.ToLowerInvariant() + "\\" + fileName + num.ToString() + fileExt))
                {
                    num++;
                }
                return ImageFormatFile.pathFolderApplicationData.ToLowerInvariant() + "\\" + fileName + num.ToString() + fileExt;
            }
            else //maybe the folder is valide
            {
                // The explicit folder branch tries the unnumbered name first, then numbered names
                // starting from 0.
                num = 0;
                Directory.CreateDirectory(saveLocation);
                if (File.Exists(maxPath) == false)
                    return maxPath;

                while (File.Exists(saveLocation + "\\" + fileName + num.ToString() + fileExt))
                {
                    num++;
                    // Each probe that finds an existing file re-creates the folder.
                    // CreateDirectory does nothing if the folder already exists and returns its
                    // info.
                    if (Directory.CreateDirectory(saveLocation).Exists == true)
                        continue;
                    break;
                }

                // This number is the first one probed that names no existing file.
                return saveLocation + "\\" + fileName + num.ToString() + fileExt;
            }
        }

        /// <summary>
        /// dispose method which re-defines the way in which this image file is handled when finished with
        /// </summary>
        /// <param name="disposing">are we done doing stuff independantly</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    currentBuffer = new byte[0]; // byte array no longer required
                }

                // After disposal, FileName and BufferedContent return null and most methods throw.
                // The static LastImage survives because it is shared by all instances.
                temporaryFileName = null;
                currentBuffer = null;

                disposedValue = true;
            }
        }

        /// <summary>
        /// method that completes the image formatting for a BMP image
        /// </summary>
        /// <param name="imgdata">image contents for the file</param>
        /// <param name="basefileName">filename base</param>
        /// <returns>path and filename for the returned value type</returns>
        protected string SaveToFileAsBMP_DoneFormatting(byte[] imgdata, string basefileName)
        {
            this.imageFormatDefault = "Bmp";
            return AppendImageToFile(imgdata, basefileName);
        }

        /// <summary>
        /// method that completes the image formatting for a JPG image
        /// </summary>
        /// <param name="imgdata">image contents for the file</param>
        /// <param name="basefileName">filename base</param>
        /// <returns>path and filename for the returned value type</returns>
        protected string SaveToFileAsJPG_DoneFormatting(byte[] imgdata, string basefileName)
        {
            this.imageFormatDefault = "Jpg";
            return AppendImageToFile(imgdata, basefileName);
        }

        /// <summary>
        /// method that completes the image formatting for a PGM image
        /// </summary>
        /// <param name="imgdata">image contents for the file</param>
        /// <param name="basefileName">filename base</param>
        /// <returns>path and filename for the returned value type</returns>
        protected string SaveToFileAsPGM_DoneFormatting(byte[] imgdata, string basefileName)
        {
            this.imageFormatDefault = "Pgm";
            return AppendImageToFile(imgdata, basefileName);
        }

        /// <summary>
        /// method that completes the image formatting for a RAW image
        /// </summary>
        /// <param name="imgdata">image contents for the file</param>
        /// <param name="basefileName">filename base</param>
        /// <returns>path and filename for the returned value type</returns>
        protected string SaveToFileAsRAW_DoneFormatting(byte[] imgdata, string basefileName)
        {
            this.imageFormatDefault = "Raw";
            return AppendImageToFile(imgdata, basefileName);
        }

        /// <summary>
        /// creates the image temp location by figuring out an acceptable location somewhere on the hard drive for this file to be defined and stored to.
        /// </summary>
        /// <param name="imgdata">image contents to be output to a "temp" location, pseudo-buffered memory storage of the contents of the file</param>
        /// <param name="path">'having previously been accounted for or not for location to be saved and the folder'</param>
        /// <param name="basefileName">base file name of the file contained within the path(path always excludes the base file name)</param>
        /// <param name="imageFormat">the current format in Enum representation<see cref="ImageFormat"/></param>
        /// <returns>final complete path and filename to file that that was actually saved to the machines harddisk</returns>
        private string CreateImageToFile(byte[] imgdata, string path, string basefileName,  ImageFormat imageFormat)
        {
            #region file operations
            if (imgdata == null)
                imgdata = new byte[0];

            // An empty or null input clears the buffer rather than keeping stale data.
            if (imgdata.Length > 0)
                currentBuffer = imgdata;
            else
                currentBuffer = new byte[0];

            // if a url is provided keep it that way
            if (path == null)
            {
                path = String.Empty;
            }

            if (basefileName == null)
            {
                basefileName = String.Empty;
            }

            // remove a trailing "\" character from the path
            if (path.Length > 0 && path.EndsWith("\\"))
            {
                var tmpPath = path;
                path = tmpPath.Substring(0, tmpPath.Length - 1);

            }

            // The path has no trailing separator at this point, so this concatenation joins folder
            // and name without a "\\". It is kept only if GetSaveFilename returns an empty string.
            temporaryFileName = path + basefileName;

            // create the filename from the current format type {by determining the save location}
            var imageFormatString = Enum.TryParse<ImageFormat>(imageFormat.ToString(), out imageFormat)
                ? imageFormat.ToString()
                : String.Empty;
            string fname = GetSaveFilename(imageFormatString, path, basefileName);

            if (!fname.Equals(temporaryFileName)) // base path stays the originator of the file save location to this filename with extension
            {
                temporaryFileName = fname.Length > 0 ? fname : temporaryFileName;
            }

            temporaryFileName = ImageFormatFile.WritingByteArrayToFile(imgdata, temporaryFileName);
            #endregion file operations

            return temporaryFileName;
        }

        /// <summary>
        /// creates and writes the byte[] and writes the file into the file name and location provided as a parameter and returns that file name passed in.<p/>
        /// <b>Some Of The File Names Or Locations Are Determined By Elsewhere When Calling "SaveAllToFile"</b>
        /// </summary>
        /// <param name="imgdata">current byte[] to write</param>
        /// <param name="fname">full path and filenake with extension string</param>
        /// <returns>file and path passed in to the method call parameter "fname"</returns>
        private static string WritingByteArrayToFile(byte[] imgdata, string fname)
        {
            try
            {
                // The file is deleted first because FileMode.CreateNew throws if the file still
                // exists.
                if (File.Exists(fname))
                {
                    File.Delete(fname);
                }

                using (FileStream fs = new FileStream(fname, FileMode.CreateNew))
                {
                    using (BinaryWriter bw = new BinaryWriter(fs))
                    {
                        bw.Write(imgdata);
                    }
                }
                return fname;
            }
            catch (Exception)
            {
                // A bare rethrow keeps the original stack trace for I/O failures.
                throw;
            }
        }
    }
}
