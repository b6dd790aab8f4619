using System;
using System.IO;
using System.Runtime.InteropServices;

using Bravilio.Mvvm.Domain;
using Bravilio.Mvvm.ViewModel;
using Bravilio.Mvvm.VMDomain;

using System.Windows.Threading;
using System.Windows;
using static Bravilio.Mvvm.Domain.CodeDevice;

namespace Bravilio.Mvvm.Services
{
    /// <summary>
    /// Defines the <see cref="ImageProcessingService" />.
    /// </summary>
    internal class ImageProcessingService
    {
        /// <summary>
        /// The path of the test application.
        /// </summary>
        public static string pathFolderApplicationData = System.IO.Path.GetDirectoryName(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData)) + "\\Local\\CortexTools3\\";

        /// <summary>
        /// The CompleteImageUploadPerformed.
        /// </summary>
        /// <param name="imagedata">The imagedata<see cref="nint"/>.</param>
        /// <param name="imagedatalength">The imagedatalength<see cref="uint"/>.</param>
        /// <param name="imagetype">The imagetype<see cref="string"/>.</param>
        /// <param name="triggerimagedownload">The triggerimagedownload<see cref="bool"/>.</param>
        internal static void CompleteImageUploadPerformed(nint imagedata, uint imagedatalength, string imagetype, bool triggerimagedownload)
        {
            // The device's flag is stored before the file is written. The dispatcher step in
            // CreateImageFromTempData sets it back to true afterwards, so the passed value holds
            // only while the file is being written.
            TriggerImageUpload82x = triggerimagedownload;
            // This is a static path, so it can serve as the default completedUpload delegate
            // without an instance.
            CreateImageFromTempData(imagedata, imagedatalength, imagetype);
        }

        /// <summary>
        /// Defines the <see cref="GeneralProgressBarValue" />.
        /// </summary>
        private int GeneralProgressBarValue = 0;

        /// <summary>
        /// Defines the <see cref="_initalizeSetupForTriggerUploadImage" />.
        /// </summary>
        private bool _initalizeSetupForTriggerUploadImage = false;

        /// <summary>
        /// Defines the <see cref="_currentDevice" />.
        /// </summary>
        private CodeDevice? _currentDevice;

        /// <summary>
        /// The ImageUploadReady.
        /// </summary>
        private static void ImageUploadReady()
        {
            _ = ViewModelDomainLocator.ImageUploadViewModel.CurrentDevice.DeviceStatus;
        }

        /// <summary>
        /// Defines the <see cref="_advancedEditorMessage" />.
        /// </summary>
        private string _advancedEditorMessage = string.Empty;
        /// <summary>
        /// Defines the <see cref="imageUploader" />.
        /// </summary>
        private ImageUploadingViewModel imageUploader;

        /// <summary>
        /// Defines the observableImageFormat.
        /// </summary>
        private ImageFormatFile observableImageFormat = new ImageFormatFile();

        /// <summary>
        /// The imageUploadReady.
        /// </summary>
        internal TriggerInitiatedUploadImageDelegate imageUploadReady = ImageUploadReady;

        /// <summary>
        /// The completedUpload.
        /// </summary>
        internal ImageCompleted8200Delegate? completedUpload = CompleteImageUploadPerformed;

        /// <summary>
        /// Defines the _initialArgs.
        /// </summary>
        private CodeDevice.DeviceDataArgs _initialArgs;

        /// <summary>
        /// Gets or sets the CurrentDevice.
        /// </summary>
        private static CodeDevice? CurrentDevice { get; set; }

        /// <summary>
        /// Gets or sets the uploadfilename.
        /// </summary>
        internal string UploadFilename { get; set; }

        /// <summary>
        /// Defines the TriggerImageUpload82x.
        /// </summary>
        public static bool TriggerImageUpload82x = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageProcessingService"/> class.
        /// </summary>
        /// <param name="currentDevice">The currentDevice<see cref="CodeDevice"/>.</param>
        public ImageProcessingService(CodeDevice? currentDevice)
        {
            // A null device stops construction before any static state changes, so CurrentDevice
            // keeps its earlier value.
            if (currentDevice == null)
            { throw new System.NullReferenceException("The image processing service can't process an image without a device to handle the commands"); }
            // CurrentDevice is static and shared by every instance. The last service constructed
            // decides which device the static CreateImageFromTempData updates.
            CurrentDevice = currentDevice;
            // These args carry a zero length and are used here only to ask the view model for a
            // target location.
            _initialArgs = new CodeDevice.DeviceDataArgs(currentDevice._deviceHandle, CodeDevice.CodeUtil.Code_DataType.CodeData_Packet, "image processing service started...", (uint)0);
            _currentDevice = currentDevice;
            imageUploader = ViewModelDomainLocator.ImageUploadViewModel;
            imageUploader.ImageDisplayingInView = false;
            // Every new instance overwrites the shared folder. CreateImageFromTempData rebuilds
            // the AppData folder only when this comes back as an empty string.
            pathFolderApplicationData = imageUploader.GetImageUpdateInformation(_currentDevice, _initialArgs).TargetLocation;
            // Passing true attaches the handlers, because the setup flag is still false, and then
            // leaves the flag true.
            InitiateTriggerUploadImage(currentDevice, true);
        }

        /// <summary>
        /// The Finalize.
        /// </summary>
        ~ImageProcessingService()
        {
            if (_currentDevice != null)
            {
                // Removing a newly built delegate matches the one added earlier, because delegate
                // equality compares target and method. Each removal takes off one matching
                // subscription.
                _currentDevice.OnUploadImageProgress -= new CodeDevice.TerminalOnProgress(OnImageUploadProgress);
                _currentDevice.ImageUploadCompleted -= new ImageCompleted8200Delegate(ImageUploadCompleted);
                _currentDevice.OnDeviceDataEvent -= new CodeDevice.DeviceDataEventHandler(Target);
            }
        }

        /// <summary>
        /// The CreateImageFromTempData.
        /// </summary>
        /// <param name="imageData">The imageData<see cref="nint"/>.</param>
        /// <param name="imageDataLength">The imageDataLength<see cref="uint"/>.</param>
        /// <param name="imageType">The imageType<see cref="string"/>.</param>
        internal static void CreateImageFromTempData(nint imageData, uint imageDataLength, string imageType)
        {
            // This method is static and can be reached without a constructed service, so it falls
            // back to the singleton device.
            if (CurrentDevice == null)
            { CurrentDevice = CurrentDeviceSingleton.Single; }
            var device82X = CurrentDevice;
            ImageFormat imageFormatResult = ImageFormat.Raw;
            // The "raw" type and unrecognised types both write temp.raw. They differ only in the
            // enum, which changes the extension of the fallback name below.
            string defaultFilename = "temp.raw";
            // ToLower makes matching case-insensitive, so "JPEG" and "jpeg" both give Jpg. "jpg"
            // is not matched and falls to Unknown.
            switch (imageType.ToLower())
            {
                case "raw":
                    imageFormatResult = ImageFormat.Raw; break;

                case "pgm":
                    imageFormatResult = ImageFormat.Pgm;
                    defaultFilename = "temp.pgm";
                    break;

                case "jpeg":
                    imageFormatResult = ImageFormat.Jpg;
                    defaultFilename = "temp.jpg";
                    break;

                case "bmp":
                    imageFormatResult = ImageFormat.Bmp;
                    defaultFilename = "temp.bmp";
                    break;

                default:
                    imageFormatResult = ImageFormat.Unknown;
                    defaultFilename = "temp.raw";
                    break;
            }
            // A zero length gives an empty array, and an empty file is written.
            byte[] contents = new byte[imageDataLength];
            if (pathFolderApplicationData == string.Empty)
            {
                pathFolderApplicationData = System.IO.Path.GetDirectoryName(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData)) + "\\Local\\CortexTools3\\";
            }
            // If temp.<ext> exists, the name becomes a new GUID followed by "temp." and the
            // lowercased enum name, for example "temp.jpg" or "temp.unknown". Only one fallback
            // name is tried.
            var temporaryFilenameCreated = System.IO.Path.Combine(pathFolderApplicationData, defaultFilename);
            // Check to see if the temporary file name is in use
            if (File.Exists(temporaryFilenameCreated))
            {
                // File exists means temporary file name in use
                temporaryFilenameCreated = System.IO.Path.Combine(pathFolderApplicationData, System.Guid.NewGuid().ToString() + "temp." + imageFormatResult.ToString().ToLower());
            }

            // The native pointer must stay valid for imageDataLength bytes until the copy returns.
            // A length above int.MaxValue turns negative in the cast, and Copy throws.
            Marshal.Copy(imageData, contents, 0, (int)imageDataLength);

            var br = new BinaryWriter(new MemoryStream(contents));
            // WriteAllBytes replaces any file already at this path.
            System.IO.File.WriteAllBytes(temporaryFilenameCreated, contents);

            if (device82X == null)
            {
                CurrentDevice = CurrentDeviceSingleton.Single;
                device82X = CurrentDevice;
            }
            // This is a hack.,,,,
            // We had a problem with the upload status not being triggered.  Since this is a final completion callback,
            // I thought it would be OK to just perform this action on the dispatcher
            Dispatcher.CurrentDispatcher.Invoke(() =>
            {
                // CurrentDispatcher belongs to the calling thread. Invoke therefore runs this
                // lambda synchronously on the callback's own thread, not necessarily the UI
                // thread.
                if (device82X == null)
                {
                    device82X = CurrentDeviceSingleton.Single;
                }
                device82X.DeviceStatus = DeviceStatusOptions.Ready;
                device82X.Status = "Ready";
                device82X.FirstUploadImageCompleted = true;
                // This overrides the value that CompleteImageUploadPerformed stored before the
                // write.
                TriggerImageUpload82x = true;
            });

            if (device82X != null)
            {
                // LastMessageBuffer receives the full path of the written file.
                // CreateNewTerminalDataParagraph writes the same property, so the last writer
                // wins.
                device82X.LastMessageBuffer = temporaryFilenameCreated;
            }
            else
            {
                CurrentDevice = CurrentDeviceSingleton.Single;
                CurrentDevice.LastMessageBuffer = temporaryFilenameCreated;
            }
        }

        /// <summary>
        /// The InitiateTriggerUploadImage.
        /// </summary>
        /// <param name="currentDevice">The currentDevice<see cref="CodeDevice"/>.</param>
        /// <param name="initiateUsingTrigger">The initiateUsingTrigger<see cref="bool"/>.</param>
        public void InitiateTriggerUploadImage(CodeDevice? currentDevice, bool initiateUsingTrigger)
        {
            if (currentDevice == null)
            { throw new NullReferenceException("The current device passed to image uploading service is invalid."); }

            _advancedEditorMessage = string.Empty;
            ViewModelDomainLocator.ImageUploadViewModel.ImageDisplayingInView = false;

            // Devices are matched by DeviceName only. A non-trigger call for the same name just
            // marks setup as done, so a later call does not attach the handlers again.
            if ((currentDevice.DeviceName == _currentDevice.DeviceName) && !initiateUsingTrigger)
            {
                _initalizeSetupForTriggerUploadImage = true;
                return;
            }

            // Handlers are attached only while the flag is false. CompletedImagedUploadCallback
            // clears it after each finished image.
            if (!_initalizeSetupForTriggerUploadImage)
            {
                // Reset the progress for general progress bar loader
                GeneralProgressBarValue = 0;

                // Setup Image uploading
                _currentDevice.OnUploadImageProgress += new CodeDevice.TerminalOnProgress(OnImageUploadProgress);
                _currentDevice.ImageUploadCompleted += new ImageCompleted8200Delegate(ImageUploadCompleted);

                // This is a one off event handler
                _currentDevice.OnDeviceDataEvent += new CodeDevice.DeviceDataEventHandler(Target);
            }

            // True blocks attaching on the next call, and false allows it.
            _initalizeSetupForTriggerUploadImage = initiateUsingTrigger;
            // By default this runs ImageUploadReady, which only reads DeviceStatus.
            imageUploadReady.Invoke();
        }

        /// <summary>
        /// The ImageUploadCompleted.
        /// </summary>
        /// <param name="imagedata">The imagedata<see cref="nint"/>.</param>
        /// <param name="imagedatalength">The imagedatalength<see cref="uint"/>.</param>
        /// <param name="imagetype">The imagetype<see cref="string"/>.</param>
        /// <param name="triggerimagedownload">The triggerimagedownload<see cref="bool"/>.</param>
        private void ImageUploadCompleted(nint imagedata, uint imagedatalength, string imagetype, bool triggerimagedownload)
        {
            // completedUpload defaults to the static CompleteImageUploadPerformed. Either branch
            // therefore writes the temp file, and the else branch keeps that working if the field
            // is cleared.
            if (completedUpload != null)
            {
                completedUpload.Invoke(imagedata, imagedatalength, imagetype, triggerimagedownload);
            }
            else
            {
                CompleteImageUploadPerformed(imagedata, imagedatalength, imagetype, triggerimagedownload);
            }
            // The order matters. CompletedImagedUploadCallback fills LastImage, and the next call
            // reads it and returns early when it is empty. Each step copies the native buffer
            // again, so imagedata must stay valid until all three return.
            CompletedImagedUploadCallback(imagedata, imagedatalength, imagetype);
            UploadTemporaryImageUploadCallback(imagedata, imagedatalength, imagetype);
        }

        /// <summary>
        /// The OnImageUploadProgress.
        /// </summary>
        /// <param name="progress">The progress<see cref="int"/>.</param>
        public void OnImageUploadProgress(int progress)
        {
            // Progress is stored and shown with a % sign as received, with no range check.
            GeneralProgressBarValue = progress;

            _initialArgs = new CodeDevice.DeviceDataArgs(_currentDevice._deviceHandle, CodeDevice.CodeUtil.Code_DataType.CodeData_Packet, $"image processing service progress {progress}%", (uint)0);
            imageUploader.CreateNewTerminalDataParagraph(_initialArgs.buffer);

            // The singleton moves to this device and keeps a single completion subscription. After
            // the assignment the check is false, so this runs once per switch.
            if (CurrentDeviceSingleton.Single != _currentDevice)
            {
                CurrentDeviceSingleton.Single = _currentDevice;
                CurrentDeviceSingleton.Single.ImageUploadCompleted -= new ImageCompleted8200Delegate(ImageUploadCompleted);
                CurrentDeviceSingleton.Single.ImageUploadCompleted += new ImageCompleted8200Delegate(ImageUploadCompleted);
            }
        }

        /// <summary>
        /// The Target.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="CodeDevice.DeviceDataArgs"/>.</param>
        private void Target(object sender, CodeDevice.DeviceDataArgs e)
        {
            // Only an event from this service's own device rebuilds the args and unsubscribes,
            // which makes the handler one-shot for that device. Events from any sender still mark
            // the image as displayed.
            if (sender is CodeDevice && _currentDevice == sender as CodeDevice)
            {
                _initialArgs = new CodeDevice.DeviceDataArgs(_currentDevice._deviceHandle, CodeDevice.CodeUtil.Code_DataType.CodeData_Packet, _advancedEditorMessage, (uint)_advancedEditorMessage.Length);
                e = _initialArgs;
                _currentDevice.OnDeviceDataEvent -= new CodeDevice.DeviceDataEventHandler(Target);
            }
            ViewModelDomainLocator.ImageUploadViewModel.ImageDisplayingInView = true;
        }

        /// <summary>
        /// The CompletedImagedUploadCallback.
        /// </summary>
        /// <param name="imageData">The imageData<see cref="nint"/>.</param>
        /// <param name="imageDataLength">The imageDataLength<see cref="uint"/>.</param>
        /// <param name="imageType">The imageType<see cref="string"/>.</param>
        private void CompletedImagedUploadCallback(nint imageData, uint imageDataLength, string imageType)
        {
            var device82X = _currentDevice;
            switch (imageType.ToLower())
            {
                case "raw":
                    observableImageFormat.LastImageFormat = ImageFormat.Raw;
                    break;

                case "pgm":
                    observableImageFormat.LastImageFormat = ImageFormat.Pgm;
                    break;

                case "jpeg":
                    observableImageFormat.LastImageFormat = ImageFormat.Jpg;
                    break;

                case "bmp":
                    observableImageFormat.LastImageFormat = ImageFormat.Bmp;
                    break;

                default:
                    observableImageFormat.LastImageFormat = ImageFormat.Unknown;
                    break;
            }
            // A fresh array is allocated on each call, so LastImage never points into native
            // memory. A zero length leaves an empty array, which the next step treats as nothing
            // to save.
            observableImageFormat.LastImage = new byte[imageDataLength];
            Marshal.Copy(imageData, observableImageFormat.LastImage, 0, (int)imageDataLength);
            observableImageFormat.FileUploadCompletedStatusAlsoDone = false;

            // This is a hack.,,,,
            // We had a problem with the upload status not being triggered.  Since this is a final completion callback,
            // I thought it would be OK to just perform this action on the dispatcher
            Dispatcher.CurrentDispatcher.Invoke(() =>
            {
                // Unlike the static version, there is no singleton fallback. device82X is always
                // _currentDevice.
                device82X.DeviceStatus = DeviceStatusOptions.Ready;
                device82X.Status = "Ready";
                device82X.FirstUploadImageCompleted = true;
                TriggerImageUpload82x = true;
            });     // End of hack

            // Clearing the flag lets the next InitiateTriggerUploadImage attach the handlers
            // again.
            _initalizeSetupForTriggerUploadImage = false;
        }

        /// <summary>
        /// The UploadTemporaryImageUploadCallback.
        /// </summary>
        /// <param name="imageData">The imageData<see cref="nint"/>.</param>
        /// <param name="imageDataLength">The imageDataLength<see cref="uint"/>.</param>
        /// <param name="imageType">The imageType<see cref="string"/>.</param>
        private void UploadTemporaryImageUploadCallback(nint imageData, uint imageDataLength, string imageType)
        {
            var imageFormatResult = ImageFormat.Raw;
            var device82X = _currentDevice;
            var rawData = false;

            // imageDataLength is unsigned, so "<= 0" means exactly 0. On empty data the completion
            // handler is detached and the buffered content is cleared.
            if ((imageDataLength <= 0) || ((observableImageFormat.LastImage == null)
                || (observableImageFormat.LastImage.Length.Equals(0)) ))
            {
                device82X.ImageUploadCompleted -= new ImageCompleted8200Delegate(ImageUploadCompleted);
                observableImageFormat.BufferedContent = Array.Empty<byte>();
                return;
            }

            // Unlike the lowercase switches, this match is case-sensitive. Only the uppercase
            // forms map here, and "jpeg" in lowercase falls through to Raw with rawData set.
            if (imageType.Equals("JPEG"))
            
            { imageType = "Jpg"; }
            else if (imageType.Equals("PGM"))
            
            { imageType = "Pgm"; }
            else if (imageType.Equals("BMP"))
            
            { imageType = "Bmp"; }
            else
            {
                rawData = true;
                imageType = "Raw";
            }

            // TryParse is case-sensitive by default. The strings set above match the member names
            // Jpg, Pgm, Bmp and Raw.
            _ = Enum.TryParse(imageType, out imageFormatResult);
            byte[] imageByteData = observableImageFormat.LastImage;
            try
            {
                // Once the flag is true this branch is skipped. In this class it is set to false
                // when a new image arrives and inside WriteToTemporaryImageFormatFile.
                bool UploadStatusNotFinal = !observableImageFormat.FileUploadCompletedStatusAlsoDone;

                if (imageByteData != null && imageByteData.Length > 0 && UploadStatusNotFinal)
                {

                    // rawData becomes savingOutFile. Only raw or unrecognised types post the
                    // saved-file message and set progress to 100.
                    WriteToTemporaryImageFormatFile(imageFormatResult, rawData, imageByteData);
                    var statusDevice = device82X.DeviceStatus;
                    device82X.DeviceStatus = DeviceStatusOptions.Ready;
                    device82X.Progress = 100;
                    device82X.Status = "Ready";

                    observableImageFormat.FileUploadCompletedStatusAlsoDone = true;
                }

            }
            catch (CodeDevice.CodeDeviceException cdex)
            {
                // After a device exception the buffer is emptied and the flag is marked done, so
                // the same image is not written again.
                if (observableImageFormat != null)
                {
                    observableImageFormat.BufferedContent = Array.Empty<byte>();
                    observableImageFormat.FileUploadCompletedStatusAlsoDone = true;
                }
            }

        }

        /// <summary>
        /// The WriteToTemporaryImageFormatFile.
        /// </summary>
        /// <param name="imageType">The imageType<see cref="ImageFormat"/>.</param>
        /// <param name="savingOutFile">The savingOutFile<see cref="bool"/>.</param>
        /// <param name="bufferedContents">The bufferedContents<see cref="byte[]"/>.</param>
        /// <returns>The <see cref="string"/>.</returns>
        private string WriteToTemporaryImageFormatFile(ImageFormat imageType, bool savingOutFile, byte[] bufferedContents)
        {
            var uploadFilename = string.Empty;
            // The flag is false while writing and true on every exit that reaches the end. That
            // includes empty input and FileNotFoundException. Any other exception leaves it false.
            observableImageFormat.FileUploadCompletedStatusAlsoDone = false;

            if (bufferedContents != null && bufferedContents.Length != 0)
            {
                try
                {
                    uploadFilename = observableImageFormat.SaveNewFileExtensionAllToFile(bufferedContents, observableImageFormat.FileName, imageType);
                    var sizeFiles = FileSizesFormatString.SizeSuffix(bufferedContents.Length, 2);

                    _advancedEditorMessage = "The image has been saved to the file " + uploadFilename;

                    // The <Message> form is kept in _advancedEditorMessage. Target later sends it
                    // as data, with its length.
                    var message = $@"<Message>{_advancedEditorMessage}, Size: {sizeFiles}</Message>";
                    _advancedEditorMessage = message;
                    UploadFilename = uploadFilename;

                    // The file is copied into the app-data folder only when its path does not
                    // contain that folder, it exists, and no file of the same name is already
                    // there. Contains is a case-sensitive substring test. Example:
                    // C:\Images\scan.jpg is copied to <folder>scan.jpg, and UploadFilename then
                    // points at the copy.
                    if (!UploadFilename.Contains(pathFolderApplicationData) &&
                        File.Exists(UploadFilename) &&
                        !File.Exists((pathFolderApplicationData + Path.GetFileName(UploadFilename))))
                    {
                        File.Copy(UploadFilename, pathFolderApplicationData + Path.GetFileName(UploadFilename));
                        UploadFilename = pathFolderApplicationData + Path.GetFileName(UploadFilename);

                    }
                    if (savingOutFile)
                    {
                        CreateNewTerminalDataParagraph(message);
                        GeneralProgressBarValue = 100;
                    }
                }
                catch (FileNotFoundException ex)
                {
                    // The exception message is the text, and the stack trace is the caption.
                    MessageBox.Show(ex.Message, ex.StackTrace);
                }
            }
            observableImageFormat.FileUploadCompletedStatusAlsoDone = true;
            // The result is an empty string when nothing was saved.
            return uploadFilename;
        }

        /// <summary>
        /// The CreateNewTerminalDataParagraph.
        /// </summary>
        /// <param name="valueToDisplay">The valueToDisplay<see cref="string"/>.</param>
        private void CreateNewTerminalDataParagraph(string valueToDisplay)
        {
            if (_currentDevice != null)
                _currentDevice.LastMessageBuffer = valueToDisplay;
        }
    }

    /// <summary>
    /// Defines the <see cref="RestartManager" />.
    /// </summary>
    public static class RestartManager
    {
        /// <summary>
        /// Gets a value indicating whether WantsRestart.
        /// </summary>
        public static bool WantsRestart { get; internal set; }

        /// <summary>
        /// The RequestRestart.
        /// </summary>
        public static void RequestRestart() => WantsRestart = true;
    }
}
