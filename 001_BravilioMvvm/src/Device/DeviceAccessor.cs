/*
 * This code records which image format (JPG, BMP or PGM, with GIF, RAW and unknown handled as
 * special cases) is chosen for a device image upload, prepares the file names that upload uses,
 * and hands the device to the upload view models. ModelInitialization is the entry point. It
 * derives the format and compression level from its arguments and runs the matching select method.
 * It then registers the device, builds and writes the target file through ImageFormatFile, and
 * updates the progress bar and view model context. The select methods share the flag fields and
 * imageFormatSelected, which CurrentImageFormatChanged reads. Every static member is shared by all
 * instances of the control.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Bravilio.Mvvm.ViewModel;
using Bravilio.Mvvm.VMDomain;
using Bravilio.Mvvm.Domain;
using Bravilio.Mvvm.Properties;

namespace Bravilio.Mvvm.Device
{
    public class DeviceAccessor : UserControl
    {
        /// <summary>
        /// Rebuilds the culture from its own name and sets it on this thread and as the default for
        /// new threads, so the UI culture follows the formatting culture. Both ImageFormatFile
        /// objects start as JPG with empty buffers, which gives later length checks a zero-length
        /// array rather than null.
        /// </summary>
        public DeviceAccessor()
        {
            string culture = Thread.CurrentThread.CurrentCulture.Name;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo(culture);
            CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo(culture);
            this.imageFormat = new ImageFormatFile();
            this.imageFormat.LastImage = ImageFormatFile.ImageFormatJPG;
            this.imageFormat.BufferedContent = new byte[0];
            this._lastImageFormat = new ImageFormatFile();
            this._lastImageFormat.LastImage = ImageFormatFile.ImageFormatJPG;
            this._lastImageFormat.BufferedContent = new byte[0];
            this.imageFormatSelected = ImageFormat.Jpg;
        }

        /// <summary>
        /// Static, so the last device passed to ModelInitialization is visible to every instance.
        /// It is assigned only when the singleton device is non-null, and its
        /// StartTriggerUploadImage event then gets InitiateTriggerUploadImage as a handler.
        /// </summary>
        internal static CodeDevice Selected82XDevice;

        internal static FrameworkElement Parent;

        internal static ICommand entireImageClickExecute;

        /// <summary>
        /// Starts true and is set back to true by InitiateTriggerUploadImage when the device raises
        /// StartTriggerUploadImage.
        /// </summary>
        public static bool TriggerImageUpload82x = true;

        /// <summary>
        /// ModelInitialization sets this to 50, or to 0 when the upload location ends in .bmp or
        /// .pgm, and copies it into imageFormat.CompressionLevel.
        /// </summary>
        public int ImageCompressionLevel { get; internal set; }

        /// <summary>
        /// The three public flags and the internal Is*Checked flags are cleared together by
        /// SetAllButtonsStateOff, so each select method leaves only its own pair set.
        /// </summary>
        public bool ImageBMPIsChecked { get; internal set; }

        public bool ImagePGMIsChecked { get; internal set; }

        public bool ImageJPGIsChecked { get; internal set; }

        internal bool IsJpegChecked;

        internal bool IsBmpChecked;

        internal bool IsPgmChecked;

        /// <summary>
        /// GIF requests go through ImageJpgSelected first, so after ModelInitialization both
        /// IsJpegChecked and IsGifChecked are true.
        /// </summary>
        internal bool IsGifChecked;

        internal bool IsRawChecked;

        internal bool IsUnknown;

        internal ImageFormatFile imageFormat;

        private ImageFormatFile _lastImageFormat;

        /// <summary>
        /// Replaced by CurrentImageFormatChanged when a buffer is present, and by
        /// ModelInitialization when it chooses or writes the upload file.
        /// </summary>
        internal string temporalImageFile = "C:\\Temp.jpg";

        /// <summary>
        /// Static and shared; ModelInitialization resets it to false before running the first
        /// command binding.
        /// </summary>
        internal static bool StopProcessingImage { get; set; }

        internal ImageFormat imageFormatSelected = ImageFormat.Jpg;
        /// <summary>
        /// Set bool properties to false
        /// </summary>
        private void SetAllButtonsStateOff()
        {
            this.IsGifChecked = false;
            this.IsRawChecked = false;
            this.IsUnknown = false;
            this.IsJpegChecked = false;
            this.IsBmpChecked = false;
            this.IsPgmChecked = false;

            this.ImageBMPIsChecked = false;
            this.ImagePGMIsChecked = false;
            this.ImageJPGIsChecked = false;
        }

        /// <summary>
        /// Changes image format to bmp
        /// </summary>
        private void ImageBmpSelected(int CompressionLevel)
        {
            this.SetAllButtonsStateOff();
            this.imageFormatSelected = ImageFormat.Bmp;
            this.ImageBMPIsChecked = true;
            this.ImageCompressionLevel = CompressionLevel;
            this.CurrentImageFormatChanged();
            this.IsBmpChecked = true;
        }

        /// <summary>
        /// Changes image format to jpg
        /// </summary>
        private void ImageJpgSelected(int CompressionLevel)
        {
            this.SetAllButtonsStateOff(); this.imageFormatSelected = ImageFormat.Jpg;
            this.ImageJPGIsChecked = true;
            this.ImageCompressionLevel = CompressionLevel;
            this.CurrentImageFormatChanged();
            this.IsJpegChecked = true;
        }

        /// <summary>
        /// Changes image format to pgm
        /// </summary>
        private void ImagePgmSelected()
        {
            this.SetAllButtonsStateOff();
            this.imageFormatSelected = ImageFormat.Pgm;
            this.ImagePGMIsChecked = true;
            this.CurrentImageFormatChanged();
            this.IsPgmChecked = true;
        }
        /// <summary>
        /// bytes to new image format
        /// </summary>
        private void CurrentImageFormatChanged()
        {
            this.imageFormat = new ImageFormatFile();
            this.imageFormat.ImageCurrentFormat = this.imageFormatSelected;
            this.imageFormat.LastImageFormat = this.imageFormatSelected;
            string imageFormatName = this.imageFormatSelected.ToString().ToLower();
            if (this.imageFormat.BufferedContent != null && this.imageFormat.BufferedContent.Length > 0)
            {
                this.temporalImageFile = this.imageFormat.AppendImageToFile(
                    this.imageFormat.BufferedContent,
                    @"C:\Temp." + imageFormatName,
                    true);
            }
        }
        /// <summary>
        /// Create a temp filename for upload Logic
        /// </summary>
        /// <returns></returns>
        private string CreateNewUploadFilenameAndLocation()
        {
            int range = 1;
            if (File.Exists(this._lastImageFormat.FileName))
            {
                if (Settings.Default.UploadImageDirectory == null)
                {
                    Settings.Default.UploadImageDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Documents");
                }
                this._lastImageFormat.FileName = Path.Combine(Settings.Default.UploadImageDirectory, "temp" + Path.GetExtension(this._lastImageFormat.FileName));
                // Stored counters of 1 or less leave the probe starting at 1.
                if (Settings.Default.ImageTemporalFilenameEnd > 1)
                {
                    range = Settings.Default.ImageTemporalFilenameEnd;
                }
                if (!Directory.Exists(Settings.Default.UploadImageDirectory))
                {
                    Directory.CreateDirectory(Settings.Default.UploadImageDirectory);
                }
                while (File.Exists(this._lastImageFormat.FileName))
                {
                    string uploadImageDirectory = Settings.Default.UploadImageDirectory;
                    string str = string.Format("temp{0}{1}", range++, Path.GetExtension(this._lastImageFormat.FileName));
                    this._lastImageFormat.FileName = Path.Combine(uploadImageDirectory, str);
                }
                // The loop ends with range one past the number in the chosen name, so the stored
                // counter starts the next search after it.
                this._lastImageFormat.FileName = (this._lastImageFormat.FileName.ToLowerInvariant());
                Settings.Default.ImageTemporalFilenameEnd = range;
            }
            // The chosen path is pushed to the view model only when the DataContext is an
            // ImageUploadingViewModel; the path is returned either way.
            if (this.DataContext != null)
            {
                if (this.DataContext is ImageUploadingViewModel)
                {
                    (this.DataContext as ImageUploadingViewModel).CurrentOpenImgPath = this._lastImageFormat.FileName;
                }
            }
            return this._lastImageFormat.FileName;
        }

        /// <summary>
        /// To start the upload image
        /// </summary>
        /// <param name="currentDevice"></param>
        /// <param name="frameworkParent"></param>
        public void ModelInitialization(CodeDevice currentDevice, DependencyObject frameworkParent, ImageFormat fileFormatSelected = ImageFormat.Jpg, string initializedFileUploadLocation = "")
        {
            // The extension overrides the requested format. For example, a Jpg request with
            // D:\a.BMP lower-cases to .bmp and becomes Bmp with compression 0.
            this.ImageCompressionLevel = 50;
            if (initializedFileUploadLocation.ToLowerInvariant().EndsWith(".bmp"))
            {
                fileFormatSelected = ImageFormat.Bmp;
                this.ImageCompressionLevel = 0;
            }
            if (initializedFileUploadLocation.ToLowerInvariant().EndsWith(".pgm"))
            {
                fileFormatSelected = ImageFormat.Pgm;
                this.ImageCompressionLevel = 0;
            }
            switch (fileFormatSelected)
            {
                case ImageFormat.Jpg:
                    this.ImageJpgSelected(this.ImageCompressionLevel);
                    break;
                case ImageFormat.Bmp:
                    this.ImageBmpSelected(this.ImageCompressionLevel);
                    break;
                case ImageFormat.Pgm:
                    this.ImagePgmSelected();
                    break;
                // GIF is treated as JPG at compression 50 plus the GIF flag. RAW only sets the
                // format and flag, without calling CurrentImageFormatChanged.
                default:
                    this.SetAllButtonsStateOff();
                    if (fileFormatSelected == ImageFormat.Gif)
                    {
                        this.ImageJpgSelected(50);
                        this.IsGifChecked = true;
                    }
                    else if (fileFormatSelected == ImageFormat.Raw)
                    {
                        this.imageFormatSelected = ImageFormat.Raw;
                        this.IsRawChecked = true;
                    }
                    else
                    {
                        this.IsUnknown = true;
                    }
                    break;
            }
            CurrentDeviceSingleton.Single = currentDevice;
            // Device is load twice sometimes, so this fix correct it.
            if (string.IsNullOrEmpty(CurrentDeviceSingleton.Single.DeviceName) && !(currentDevice.DeviceName == CurrentDeviceSingleton.Single.DeviceName))
            {
                CurrentDeviceSingleton.Single = currentDevice;
            }
            CodeDevice selected82XDevice = CurrentDeviceSingleton.Single;
            // Path.GetTempFileName creates an empty .tmp file and returns its path. For BMP or
            // PGM, the .tmp in that path becomes the format's extension for _lastImageFormat.
            // Other formats keep its earlier file name.
            string backupFileName = Path.GetTempFileName();
            string ImageLastFormat = "Jpg";
            if (this.IsBmpChecked)
            {
                ImageLastFormat = "Bmp";
                this._lastImageFormat.ImageCurrentFormat = ImageFormat.Bmp;
                this._lastImageFormat.FileName = Path.GetFullPath(backupFileName).Replace(".tmp", ".bmp");
            }
            else if (this.IsPgmChecked)
            {
                ImageLastFormat = "Pgm";
                this._lastImageFormat.ImageCurrentFormat = ImageFormat.Pgm;
                this._lastImageFormat.FileName = Path.GetFullPath(backupFileName).Replace(".tmp", ".pgm");
            }
            
            if (selected82XDevice != null)
            {
                DeviceAccessor.Selected82XDevice = selected82XDevice;
                Selected82XDevice.StartTriggerUploadImage += InitiateTriggerUploadImage;
            }
            selected82XDevice.Status = "Uploading image.....";
            selected82XDevice.DeviceStatus = DeviceStatusOptions.Ready;
            // Runs the first command binding with this control as its parameter, but only when
            // more than one binding is registered; the same step repeats near the end.
            if (this.CommandBindings.Count > 1)
            {
                this.CommandBindings[0].Command.Execute(this);
            }

            // Derives the format name again from the requested format after the extension
            // override. GIF matches no case, so it keeps the flag-derived value Jpg.
            ImageFormat fileFormatToProcess = fileFormatSelected;
            switch (fileFormatToProcess)
            {
                case ImageFormat.Jpg:
                    ImageLastFormat = "Jpg";
                    break;
                case ImageFormat.Bmp:
                    ImageLastFormat = "Bmp";
                    break;
                case ImageFormat.Pgm:
                    ImageLastFormat = "Pgm";
                    break;
                case ImageFormat.Raw:
                    ImageLastFormat = "Raw";
                    break;
                case ImageFormat.Unknown:
                    ImageLastFormat = "Unknown";
                    break;
            }
            //// Start upload
            this.imageFormat = new ImageFormatFile(ImageLastFormat);

            // A non-empty location is taken as the file name, and the variable is then reused for
            // its directory. For example, D:\img\a.bmp sets FileName and passes D:\img on as the
            // location.
            if (initializedFileUploadLocation != string.Empty)
            {
                this.imageFormat.FileName = initializedFileUploadLocation;
                initializedFileUploadLocation = Path.GetDirectoryName(initializedFileUploadLocation);
            }

            UploadFileWorkItem startUploadImageImmediately = new UploadFileWorkItem(
                            selected82XDevice,
                            new List<string>() { this.imageFormat.FileName },
                             initializedFileUploadLocation);
            this.imageFormat.CompressionLevel = this.ImageCompressionLevel;
            if (File.Exists(this.imageFormat.FileName))
            {
                // A null or empty upload directory falls back to the system temp path before
                // CreateNewUploadFilenameAndLocation reads it.
                Settings.Default.UploadImageDirectory = string.IsNullOrEmpty(Settings.Default.UploadImageDirectory) ?
                    Path.GetTempPath() : Settings.Default.UploadImageDirectory;
                this.temporalImageFile = this.CreateNewUploadFilenameAndLocation();
                // If the generated name is still taken, GUID names are tried in the temp path with
                // the lower-cased format extension, for example <temp>\<guid>.bmp, until one is
                // free.
                while (File.Exists(this.temporalImageFile))
                {
                    this.temporalImageFile = Path.GetTempPath() + Guid.NewGuid().ToString() + "." + ImageLastFormat.ToLowerInvariant();
                }

                byte[] image = new byte[0];

                // LastImage is copied only when it holds more than 8 bytes; otherwise an empty
                // array is written.
                if (this.imageFormat.LastImage != null
                    && this.imageFormat.LastImage.Length >8)
                {
                    image = new byte[this.imageFormat.LastImage.Length];
                    Array.Copy(this.imageFormat.LastImage, image, image.Length);
                }
                // The directory is given with a trailing backslash, and the name is passed without
                // extension for SaveAllToFile to combine.
                imageFormat.SaveAllToFile(
                    image,
                    this.imageFormat,
                    Path.GetDirectoryName(this.temporalImageFile) + @"\",
                    Path.GetFileNameWithoutExtension(this.temporalImageFile));
                UploadFileWorkItem startUploadImage = new UploadFileWorkItem(
                    selected82XDevice,
                    new List<string>() { this.imageFormat.FileName },
                     initializedFileUploadLocation);
            }
            else if (!File.Exists(this.imageFormat.FileName))
            {
                // A file name that does not exist is written with empty content under its own
                // directory and base name, and that name becomes temporalImageFile.
                imageFormat.SaveAllToFile(
                    new byte[0],
                    this.imageFormat,
                    Path.GetDirectoryName(this.imageFormat.FileName),
                    Path.GetFileNameWithoutExtension(this.imageFormat.FileName));
                this.temporalImageFile = this.imageFormat.FileName;
            }
            StopProcessingImage = false;
            if (CommandBindings.Count > 1)
            {
                CommandBindings[0].Command.Execute(this);
            }
            // The default view model is switched to the special image-upload context and becomes
            // this control's DataContext.
            IViewModelNotifier defaultViewModel = ViewModelDomainLocator.DefaultViewModel as IViewModelNotifier;
            defaultViewModel.SwitchContextBack(MainWindowCurrentContext.MainWindowImageUploadSpecialUpdate, null);
            List<CodeDevice> selectedDeviceList = new List<CodeDevice>();
            selectedDeviceList.Add(selected82XDevice);
            this.DataContext = (defaultViewModel);
            int second = 0;
            // The progress bar is static, so resetting it to 0 and showing it affects every
            // instance.
            GeneralProgressBar.Value = 0;
            GeneralProgressBar.Visibility = System.Windows.Visibility.Visible;
            selected82XDevice.Status = "Uploading image...";
            selected82XDevice.DeviceStatus = DeviceStatusOptions.Ready;
            if (second == 0)
            {
                CodeDeviceViewModel.ImageUploadingViewModel.SetCurrentDevice(CurrentDeviceSingleton.Single);
            }
            else
            {
                ViewModelDomainLocator.ImageViewModel.SetCurrentDevice(CurrentDeviceSingleton.Single);
            }
        }

        /// <summary>
        /// Handler for the device's StartTriggerUploadImage event, attached in ModelInitialization.
        /// </summary>
        private void InitiateTriggerUploadImage()
        {
            DeviceAccessor.TriggerImageUpload82x = true;
        }

        internal static string _advancedEditorMessage = string.Empty;
        /// <summary>
        /// These WPF objects are created once by static initializers, and like any DispatcherObject
        /// they belong to the thread that first initializes this class.
        /// </summary>
        internal static System.Windows.Window View = new System.Windows.Window();
        internal static System.Windows.Controls.TextBox AppStateLabel = new System.Windows.Controls.TextBox();
        /// <summary>
        /// Is 8200 device
        /// </summary>
        internal static bool Dev8200Selected = true;

        internal static string UploadFilename = string.Empty;

        internal static bool openDeviceSelected = false;

        /// <summary>
        /// Static state shared across instances; ModelInitialization uses GeneralProgressBar
        /// directly.
        /// </summary>
        internal static ModelImageUploadOperation modelImageUpload = null;
        internal static ImageFormatFile CurrentFileFormat = new ImageFormatFile();


        internal static System.Windows.Controls.Image uploadedImage = new System.Windows.Controls.Image();
        internal static bool imagePropertiesEnabled = false;
        internal static bool imageClearEnabled = false;
        internal static bool imageRotateEnabled = false;
        internal static bool imageJPGChecked = false;
        internal static bool imageJPGEnabled = false;
        internal static bool saveImageEnabled = false;
        internal static bool openImageEnabled = false;
        internal static bool fileUploadOpenEnabled = false;
        internal static ProgressBar GeneralProgressBar = new ProgressBar();
    }
}
