namespace Bravilio.Mvvm.ViewModel;

using Bravilio.Mvvm.VMDomain;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

/// <summary>
/// ViewModel for the Image Upload control and related UX controls.
/// </summary>
public class ImageUploadViewModel : ViewModelBase<ImageUploadViewModel>
    {
    #region Fields

    static string lastImageFile = string.Empty;
    static string deviceSelectedName = string.Empty;
    /// <summary>
    /// This flag is static and shared across all instances of the view model.
    /// </summary>
    private static bool CanExecuteClearCommand = true;

    bool _isCommandLineVisible;
    private static bool visibilityForJPGItems = true;
    private bool clearImage = false;
    private System.Drawing.Image? holder = null;
    private CodeDeviceViewModel CodeDeviceVM;
    private Visibility mainPanelVisibility;
    private Visibility jpegRelatedItems;

    /// <summary>
    /// This dictionary contains the devices and its respective configurations
    /// </summary>
    private static ConcurrentDictionary<string, Domain.CodeDevice> devicesImages = new();

    System.Windows.Media.Brush _commandTextBlockForeground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb ( 200, 200, 200));
    readonly string? rootPath = Path.GetDirectoryName ( Assembly.GetExecutingAssembly().Location);
    private Visibility progressPanelVisibility = Visibility.Collapsed;
    List<Process> ImageViewerProcesses = new();
    #endregion

    #region Properties
    /// <summary>
    /// Get or set the current device properties.
    /// </summary>
    public Domain.CodeDevice CurrentDevice
        {
        get;
        protected set;
        }

    /// <summary>
    /// Gets the image upload command.
    /// </summary>
    /// <value>
    /// The image upload command.
    /// </value>
    public System.Windows.Input.ICommand ImageUploadCommand { get; private set; }

    /// <summary>
    /// Gets the image clear command.
    /// </summary>
    /// <value>
    /// The image clear command.
    /// </value>
    public System.Windows.Input.ICommand ImageClearCommand { get; private set; }

    /// <summary>
    /// Gets the image save command.
    /// </summary>
    /// <value>
    /// The image save command.
    /// </value>
    public System.Windows.Input.ICommand ImageSaveCommand { get; private set; }

    /// <summary>
    /// Get the last image upload command.
    /// </summary>
    public System.Windows.Input.ICommand ImageToViewerCommand { get; private set; }
    /// <summary>
    /// Can clear command execute.
    /// </summary>
    public bool CanClearImage
        {
        get
            {
            return clearImage;
            }

        set
            {
            if (value != clearImage)
                {
                clearImage = value;
                RaisePropertyChangedEvent ( "CanClearImage" );
                }
            }
        }

    /// <summary>
    /// System.Drawing.Image to upload to the CodeDevice instance.
    /// </summary>
    public System.Drawing.Image? ImageDisplayed
        {
        get
            {
            return holder;
            }

        set
            {
            holder = value;
            RaisePropertyChangedEvent ( "ImageDisplayed" );
            }
        }

    /// <summary>
    /// Gets or sets the jpg button selected.
    /// </summary>
    /// <value>
    /// The jpg button selected.
    /// </value>
    public bool JPGButtonSelected
        {
        get;
        set;
        } = true;

    /// <summary>
    /// Command to display.
    /// </summary>
    public System.Windows.Media.Brush CommandTextBlockForeground
        {
        get
            {
            return _commandTextBlockForeground;
            }

        set
            {
            if (_commandTextBlockForeground != value)
                {
                _commandTextBlockForeground = value;
                OnPropertyChanged ( "CommandTextBlockForeground" );
                }
            }
        }

    /// <summary>
    /// Command line visibility boolean
    /// </summary>
    public bool IsCommandLineVisible
        {
        get
            {
            return _isCommandLineVisible;
            }

        set
            {
            if (_isCommandLineVisible != value)
                {
                // Every toggle of the command line discards the composed command text.
                CommandsToSend = "";
                _isCommandLineVisible = value;
                OnPropertyChanged ( "IsCommandLineVisible" );
                OnPropertyChanged ( "CommandLineVisibility" );
                OnPropertyChanged ( "CommandTextBlockForeground" );
                }
            }
        }
    /// <summary>
    /// gets or sets the visibility of the main data panel 
    /// </summary>
    public Visibility MainPanelVisibility
        {
        get
            {
            return mainPanelVisibility;
            }

        set
            {
            if (value != mainPanelVisibility)
                {
                mainPanelVisibility = value;
                OnPropertyChanged ( "MainPanelVisibility" );
                // Showing the main panel hides the progress panel and the reverse. Only Visible
                // counts as shown, so Hidden and Collapsed both show progress.
                if (value == Visibility.Visible)
                    {
                    this.ProgressPanelVisibility = Visibility.Collapsed;
                    }
                else
                    {
                    this.ProgressPanelVisibility = Visibility.Visible;
                    }
                }
            }
        }
    /// <summary>
    /// Gets or seds the visiblity of the progress panel
    /// </summary>
    public Visibility ProgressPanelVisibility
        {
        get
            {
            return progressPanelVisibility;
            }

        set
            {
            if (value != progressPanelVisibility)
                {
                // Hidden is treated like Collapsed, so the JPG items are visible whenever progress
                // is not shown.
                if (value == Visibility.Collapsed || value == Visibility.Hidden)
                    {
                    JPGItemsVisibility = Visibility.Visible;
                    ItemsJPGVisible = true;
                    }
                else
                    {
                    JPGItemsVisibility = Visibility.Collapsed;
                    ItemsJPGVisible = false;
                    }
                progressPanelVisibility = value;
                OnPropertyChanged ( "ProgressPanelVisibility" );
                }
            }
        }

    /// <summary>
    /// Gets or sets the visibility state for the items jpg.
    /// </summary>
    /// <value>
    /// The jpg items visibility.
    /// </value>
    public bool ItemsJPGVisible
        {
        get
            {
            // This getter also writes the shared field. Once JPGButtonSelected is false, reading
            // this property turns the field false, and it stays false until the setter or an
            // upload sets it again.
            visibilityForJPGItems = visibilityForJPGItems && JPGButtonSelected;
            return visibilityForJPGItems;
            }

        set
            {
            if (value != visibilityForJPGItems)
                {
                visibilityForJPGItems = value;
                OnPropertyChanged ( "ItemsJPGVisible" );
                }
            }
        }
    /// <summary>
    /// Gets or sets the visibility state for the items jpg.
    /// </summary>
    /// <value>
    /// The jpg items visibility.
    /// </value>
    public Visibility JPGItemsVisibility
        {
        get
            {
            return jpegRelatedItems;
            }
        set
            {
            if (value != jpegRelatedItems)
                {
                jpegRelatedItems = value;
                OnPropertyChanged ( "JPGItemsVisibility" );
                }
            }
        }

    /// <summary>
    /// Command line bindable property
    /// </summary>
    public Visibility CommandLineVisibility
        {
        get
            {
            if (!_isCommandLineVisible)
                {
                return Visibility.Collapsed;
                }
            else
                {
                return Visibility.Visible;
                }
            }

        set
            {
            // Notifications fire only when the boolean actually flips. Setting the current state
            // again does nothing.
            bool eventIsFired = false;
            if (value == Visibility.Visible)
                {
                if (!_isCommandLineVisible)
                    {
                    CommandsToSend = "";
                    _isCommandLineVisible = true;
                    eventIsFired = true;
                    }
                }
            if (value == Visibility.Hidden || value == Visibility.Collapsed)
                {
                if (_isCommandLineVisible)
                    {
                    CommandsToSend = "";
                    _isCommandLineVisible = false;
                    eventIsFired = true;
                    }
                }

            if (eventIsFired)
                {
                OnPropertyChanged ( "IsCommandLineVisible" );
                OnPropertyChanged ( "CommandLineVisibility" );
                }
            }
        }
    /// <summary>
    /// Commands that are composed to be displayed at the control. 
    /// </summary>
    public string CommandsToSend
        {
        get;
        private set;
        }
    #endregion Properties

    #region Constructors
    /// <summary>
    /// Initializes a new instance of the ImageUploadViewModel class.
    /// </summary>
    public ImageUploadViewModel(CodeDeviceViewModel codeDeviceViewModel)
        {
        this.CodeDeviceVM = codeDeviceViewModel;
        // With no device view model, no events are subscribed and no commands are created.
        // CurrentDevice comes only from the singleton, if it is set.
        if(codeDeviceViewModel == null)
            {
            if(Domain.CurrentDeviceSingleton.Single != null)
                this.CurrentDevice = Domain.CurrentDeviceSingleton.Single;
            return;
            }
        this.CurrentDevice = codeDeviceViewModel.CurrentDevice;
        CodeDeviceVM.DeviceSelectionPropertyChanged += this.DeviceSelectionChanged;
        CodeDeviceVM.OnUploadImageCompleted += CompletedImageUploadCallback;
        CodeDeviceVM.OnUploadImgProgress += ImageUploadProgress;
        // The singleton is created before the commands exist, because the command handlers
        // dereference it.
        if(Domain.CurrentDeviceSingleton.Single == null)
            {
            Domain.CurrentDeviceSingleton.Single = new Domain.CodeDevice();
            }
        InitializeImgULTabProperties ();
        ImageDisplayed = null;
        // The placeholder image is loaded from the assembly folder only if it exists there.
        // Otherwise nothing is displayed.
        if(File.Exists(Path.Combine(rootPath, "Blank.png")))
            {
            this.ImageDisplayed = new System.Drawing.Bitmap(Path.Combine(rootPath, "Blank.png"));
            }
        }
    /// <summary>Finalizes an instance of the <see cref="ImageUploadViewModel" /> class.</summary>
    ~ImageUploadViewModel ()
        {
        }
    #endregion

    #region Methods

    /// <summary>
    /// With exactly one entry, its key is returned and left in place. With zero or several entries,
    /// the singleton may switch to the selected device, and that device's file is returned and
    /// removed from the dictionary.
    /// </summary>
    static string GetLastValidReaderImageFile ()
        {
        ///we use the last image from the dicttionary as our next source to operate the image related commands.
        if (devicesImages.Keys.Count.Equals(1))
            {
            lastImageFile = devicesImages.Keys.ToArray()[0];
            }
        else  ///we have more than one devices, as long as one of those have uploaded an image it can be used. 
            {
            ///we need to get the correct device that the user selected, if we have an image at that device.
            if (!string.IsNullOrEmpty(deviceSelectedName) && deviceSelectedName != Domain.CurrentDeviceSingleton.Single.DeviceName )
                {
                foreach (var deviceItem in devicesImages.Values)
                    {
                    if (deviceSelectedName == deviceItem.DeviceName)
                        {
                        Domain.CurrentDeviceSingleton.Single = deviceItem; ///this current device is the device that we will be upload the image to
                        break;
                        }
                    }
                }
            lastImageFile = Domain.CurrentDeviceSingleton.Single.UploadImgProperties.ImageFileName;
            // Removing the entry means a later call does not pick the same file from the
            // dictionary again.
            devicesImages.TryRemove ( lastImageFile , out var _ );
            }
        return lastImageFile;
        }

    static void ClearImagesDevices(string originalFileName )
        {
        devicesImages[originalFileName].UploadImgProperties.ImagePropertiesTree.Clear();
        }
    private void DeviceSelectionChanged(object? sender, PropertyChangedEventArgs e)
        {
        CurrentDevice = sender as Domain.CodeDevice;
        }

    void InitializeImgULTabProperties ()
        {
        ImageUploadCommand = new VMDomain.RelayCommand<String> ( param => this.InvokeUploadCommandHandler ( (string)param ) );

        ImageClearCommand = new VMDomain.RelayCommand<object> ( param => this.ImageClear () );

        ImageSaveCommand = new VMDomain.RelayCommand<object> ( param => ImageSave () );

        ImageToViewerCommand = new VMDomain.RelayCommand<object> ( param => this.LastImageToViewer () );
        }

    void InvokeUploadCommandHandler(string param)
        {
        // Send priority on the current thread's dispatcher runs the handler synchronously. The
        // returned Task is not awaited, so Invoke returns once the first await inside
        // ImageUploadCommands yields.
        System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke ( new Func<System.Threading.Tasks.Task> ( () => ImageUploadCommands ( param ) ) , System.Windows.Threading.DispatcherPriority.Send , CancellationToken.None );
        }

    void OpenFileInEditor ( string fileName )
        {
        // The singleton is aligned with the selected device before the lookup, so
        // GetLastValidReaderImageFile resolves that device's file.
        if (CurrentDevice.DeviceName != Domain.CurrentDeviceSingleton.Single.DeviceName)
            {
            Domain.CurrentDeviceSingleton.Single= CurrentDevice;
            deviceSelectedName = Domain.CurrentDeviceSingleton.Single.DeviceName;
            }

        string fileNameOriginal = GetLastValidReaderImageFile ();

        ///make sure if the current device doesn't have and image loaded than use the available one.
        if (!File.Exists ( fileName ))
            {
            fileName = fileNameOriginal;
            }

        // The viewer receives the file path first and the UI culture name second, as two separate
        // arguments.
        if (File.Exists ( fileName ))
            {
            Uri imageFile = new ( "File://" + fileName );

            var imageViewerProcess = new Process ();
            imageViewerProcess.StartInfo.FileName = @"CodeImageViewer.Exe";
            imageViewerProcess.StartInfo.UseShellExecute = false;
            imageViewerProcess.StartInfo.CreateNoWindow = true;
            imageViewerProcess.StartInfo.ArgumentList.Add ( fileName );
            imageViewerProcess.StartInfo.ArgumentList.Add ( Thread.CurrentThread.CurrentUICulture.Name );

            // Exited is raised only when EnableRaisingEvents is true, and that event removes the
            // process from the list.
            imageViewerProcess.EnableRaisingEvents = true;
            imageViewerProcess.Exited += Process_Exited;

            imageViewerProcess.Start ();

            lock (ImageViewerProcesses)
                {
                ImageViewerProcesses.Add ( imageViewerProcess );
                }
            }
        }

    private void Process_Exited(object? sender, EventArgs e)
        {
        lock (ImageViewerProcesses)
            {
            if (ImageViewerProcesses.Contains ( sender as Process ))
                {
                ImageViewerProcesses.Remove ( sender as Process );
                }
            }
        }

    /// <summary>
    /// Kills any active child processes of the 
    /// Image Upload Control. This is useful for child processes
    /// such as the Image Viewer Control.
    /// </summary>
    public void CloseImageViewer()
        {
        lock (ImageViewerProcesses)
            {
        foreach (var process in this.ImageViewerProcesses.ToList())
            {
            try
                {
                if (!process.HasExited)
                    {
                    process.Kill();
                    }
                }
            catch (InvalidOperationException)
                {
                }
            }
        // Removing from the end keeps the remaining indices valid while the list shrinks.
        for(int i = ImageViewerProcesses.Count -1;i >=0 ;i--)
            {
            ImageViewerProcesses.RemoveAt ( i );
            }
            }
        }
    bool CanClearExecuteCommand ()
        {
        // Clearing is allowed while a last file is recorded or after any upload activity.
        return lastImageFile != string.Empty || CanExecuteClearCommand;
        }

    void LastImageToViewer ()
        {
        if (File.Exists ( lastImageFile ))
            {
            this.OpenFileInEditor ( lastImageFile );
            }
        }

    void ImageClear ()
        {
        ImageDisplayed = null;

        ///before clearing reset devices tree
        foreach (var keyItem in devicesImages.Keys.ToList())
            {
            devicesImages[keyItem].UploadImgProperties.ImagePropertiesTree.Clear();
            }
        devicesImages.Clear();

        CurrentDevice.UploadImgProperties.UploadImageSourceFormat = Domain.ImageFormat.Unknown;
        CurrentDevice.UploadImgProperties.CanSaveImage = false;

        CanClearImage = false;
        lastImageFile = string.Empty;

        CurrentDevice.UploadImgProperties.UploadImageSource = null;
        Domain.CurrentDeviceSingleton.Single.UploadImgProperties.ImagePropertiesTree.Clear();

        ///Clear properties
        Domain.CurrentDeviceSingleton.Single.UploadImgProperties.UploadImageSourceFormat = Domain.ImageFormat.Unknown;
        Domain.CurrentDeviceSingleton.Single.UploadImgProperties.CanSaveImage = false;
        // The shared flag is reset here and set again only by the next progress or completion
        // callback.
        CanExecuteClearCommand = false;
        }

    void ImageSave ()
        {
        if (File.Exists ( lastImageFile ))
            {
            var imageToSave = lastImageFile;
            var fileNameOriginal = GetLastValidReaderImageFile ();
            // The shared path is emptied before the dialog runs. DisplaySaveFileDialog sets it
            // after a successful copy; otherwise the previous path is restored.
            lastImageFile = String.Empty;
            DisplaySaveFileDialog ( imageToSave , fileNameOriginal );
            if (lastImageFile == String.Empty)
                {
                lastImageFile = imageToSave;
                }
            }
        else ///we did not find a valid last image file, use the image file of the current device.
            {
            // This fallback uses the singleton's own file as both the file name and the copy
            // source.
            if (Domain.CurrentDeviceSingleton.Single != null
                && Domain.CurrentDeviceSingleton.Single.UploadImgProperties != null
                && File.Exists ( Domain.CurrentDeviceSingleton.Single.UploadImgProperties.ImageFileName ))
                {
                lastImageFile = Domain.CurrentDeviceSingleton.Single.UploadImgProperties.ImageFileName;
                DisplaySaveFileDialog ( lastImageFile , lastImageFile );
                }
            }
        }

    static void DisplaySaveFileDialog ( string fileNameDestination , string originalFileName )
        {
        // The extension is lower-cased, so ".JPG" matches. Any other extension, including ".jpeg",
        // falls to the all-files filter.
        var fileExt = Path.GetExtension ( originalFileName ).ToLower ();
        string imageFilter;
        switch (fileExt)
            {
            case ".jpg":
            imageFilter = "JPEG Image (.jpg)|*.jpg";
            break;
            case ".png":
            imageFilter = "PNG Image (.png)|*.png";
            break;
            case ".bmp":
            imageFilter = "BMP Image (.bmp)|*.bmp";
            break;
            default:
            imageFilter = "All Files (*.*)|*.*";
            break;
            }

        var saveFileDialogbox = new Microsoft.Win32.SaveFileDialog ()
            {
            FileName = Path.GetFileName ( fileNameDestination ),
            DefaultExt = fileExt,
            Filter = imageFilter
            };

        var result = saveFileDialogbox.ShowDialog ();

        // Process save file dialog box results
        if (result.GetValueOrDefault () && File.Exists ( originalFileName ))
            {
            try
                {
                // The copy overwrites an existing file at the chosen path.
                File.Copy ( originalFileName , saveFileDialogbox.FileName , true );

                VMDomain.ViewModelDomainLocator.ImageUploadViewModel._lastImageFromCodeBehind = File.ReadAllBytes(saveFileDialogbox.FileName);
                lastImageFile = originalFileName;
                }
            catch (IOException)
                {
                // On an IOException, the copy goes to a unique name in the same folder: "scan.png"
                // becomes "scan_<guid>.png".
                var newFileName = Path.Combine ( Path.GetDirectoryName (saveFileDialogbox.FileName), $"{Path.GetFileNameWithoutExtension ( saveFileDialogbox.FileName )}_{Guid.NewGuid ()}{Path.GetExtension ( saveFileDialogbox.FileName )}" );
                File.Copy ( originalFileName , newFileName , true );

                VMDomain.ViewModelDomainLocator.ImageUploadViewModel._lastImageFromCodeBehind = File.ReadAllBytes ( newFileName );
                lastImageFile = newFileName;
                }
            }
        }


    async Task ImageUploadCommands (string modeParam)
        {
        if (CurrentDevice == null)
            {
            return;
            }
    		
        try
            {
             switch (modeParam)
                {
                case "0":
                case "1":
                case "2":
                {
                // Parse cannot fail here, because only "0", "1" and "2" reach this case.
                var mode = Int32.Parse ( modeParam );

                CurrentDevice.UploadImgProperties.CurrentDevice= CurrentDevice;
                await CurrentDevice.UploadImage(CurrentDevice.UploadImgProperties.CompressionLevel , mode , CurrentDevice.UploadImgProperties.ImageFormatOutput);
                // JPG items are shown only when the compression level is above zero. This writes
                // the shared field directly, so no change notification is raised.
                visibilityForJPGItems = CurrentDevice.UploadImgProperties.CompressionLevel >0;
                }
                break;


                case "Rotate":
                        // Rotation runs only while a last image file exists on disk.
                        if(File.Exists(lastImageFile)){
                            CurrentDevice.UploadImgProperties.RotateImage();
                            }
                 break;

                case "ImageOpenFile":
                    break;

                default:
                    return;
                }
            }
        catch (Exception)
            {
            }
        }

    void CompletedImageUploadCallback(object? sender, nint imageData, uint imageDataLength, string imageType)
        {
        Domain.CodeDevice? currentDevice = sender as Domain.CodeDevice;

        // The flag is set before the image is processed, so Clear is available even if saving the
        // file later fails.
        CanExecuteClearCommand = true; ///we can now clear content, without having the image file defined

        currentDevice?.UploadImgProperties.CompletedImagedUploadCallback(imageData, imageDataLength, imageType);

        // This local hides the static field of the same name. The static field is written through
        // the class name below.
        var lastImageFile = currentDevice.UploadImgProperties.ImageFileName;
        try
            {
            if (!System.Windows.Threading.Dispatcher.CurrentDispatcher.CheckAccess ())
                return;

            // The shared path stays empty while the file is read and is set only afterwards. If
            // reading throws, it is left empty.
            ImageUploadViewModel.lastImageFile = string.Empty;
            if (File.Exists ( lastImageFile ))
                {
                VMDomain.ViewModelDomainLocator.ImageUploadViewModel._lastImageFromCodeBehind = File.ReadAllBytes ( lastImageFile );
                }
           
            ImageUploadViewModel.lastImageFile = lastImageFile;
            }
        catch (Exception)
            {
            // The failure path resets progress the same way as the success path, then drops every
            // tracked device image.
            currentDevice.UploadImgProperties.ImageUploadProgress ( -1 );
            // This writes the backing field directly, so no change notification is raised and
            // ProgressPanelVisibility is not toggled.
            mainPanelVisibility = Visibility.Visible;
            devicesImages.Clear ();
            return;
            }

        CanClearImage = true;

        currentDevice.UploadImgProperties.ImageUploadProgress ( -1 );
        // This writes the backing field directly, so bindings are not notified and the progress
        // panel is left as it was.
        mainPanelVisibility = Visibility.Visible;

        ///we keep track of what device has started at the uploader, just to keep track and select the right device for commands, such as read image to viewer and save image.
        devicesImages [ lastImageFile ] = currentDevice;

        ///Update singleton with the device that uploaded the image last.
        Domain.CurrentDeviceSingleton.Single = currentDevice;
        }

    void ImageUploadProgress(object? sender, int progress)
        {
        CanExecuteClearCommand = true;///we can now clear content, without having the image file defined

        Domain.CodeDevice? currentDevice = sender as Domain.CodeDevice;

        // This writes the backing field and skips the setter, so the progress and JPG panels are
        // not switched here.
        mainPanelVisibility = Visibility.Collapsed;
        
        // A progress of 99 or more counts as finished: the device becomes current and the main
        // panel is marked visible.
        if (progress >= 99)
            {
            Domain.CurrentDeviceSingleton.Single = currentDevice;
            mainPanelVisibility = Visibility.Visible;
            }
        currentDevice.UploadImgProperties.ImageUploadProgress(progress);
        }
	#endregion

    /// <summary>
    /// Command names used by the image upload control.
    /// </summary>
    public class ImageUploadCMDs{
		 /// <summary>
		 /// Command name for clearing the image.
		 /// </summary>
		 public const String ClearImage = "Clear Image";
		 /// <summary>
		 /// Command name for clearing the display.
		 /// </summary>
		 public const String ClearDisplay = "Clear Display";
		 ///<summary>
		 /// Command name for copying.
		 ///</summary>
		 public const String Copy = "Copy";
		 ///<summary>
		 /// Command name for a line feed.
		 ///</summary>
		 public const String LineFeed = "Line Feed";
		 }
    }
