namespace Bravilio.Mvvm.ViewModel;

using System.Collections.Generic;
using System.IO;
using System.Windows;
using Bravilio.Mvvm.Domain;

/// <summary>
/// The image upload view: the upload commands, the image and its properties come from
/// ImageUploadViewModel; this adds the format choice, the folder the images are written to, the
/// status text and the view's visibility states.
/// </summary>
public class ImageUploadingViewModel : ImageUploadViewModel
{
    private readonly CodeDeviceViewModel codeDeviceViewModel;
    private bool fileUploadOpenIsEnabled;
    private bool imageDisplayingInView;
    private Visibility openImageButtonEnabled = Visibility.Visible;
    private Visibility ticksVisibility = Visibility.Visible;
    private string terminalDataParagraph = string.Empty;

    /// <summary>
    /// The last image read back from its file, as the view shows it.
    /// </summary>
    internal byte[] _lastImageFromCodeBehind = [];

    public ImageUploadingViewModel(CodeDeviceViewModel codeDeviceViewModel, IDLGService dlgService)
        : base(codeDeviceViewModel)
    {
        this.codeDeviceViewModel = codeDeviceViewModel;
    }

    /// <summary>
    /// Gets or sets the image file the user dropped or chose to open.
    /// </summary>
    public static string OpenFileNameString { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets a value indicating whether an image file can be opened in the view.
    /// </summary>
    public bool FileUploadOpenIsEnabled
    {
        get => fileUploadOpenIsEnabled;
        set
        {
            fileUploadOpenIsEnabled = value;
            OnPropertyChanged("FileUploadOpenIsEnabled");
        }
    }

    /// <summary>
    /// Gets or sets the visibility of the button that opens an image file.
    /// </summary>
    public Visibility OpenImageButtonEnabled
    {
        get => openImageButtonEnabled;
        set
        {
            openImageButtonEnabled = value;
            OnPropertyChanged("OpenImageButtonEnabled");
        }
    }

    /// <summary>
    /// Gets or sets the visibility of the compression slider's ticks.
    /// </summary>
    public Visibility TicksVisibility
    {
        get => ticksVisibility;
        set
        {
            ticksVisibility = value;
            OnPropertyChanged("TicksVisibility");
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the uploaded image is shown in the view.
    /// </summary>
    public bool ImageDisplayingInView
    {
        get => imageDisplayingInView;
        set
        {
            imageDisplayingInView = value;
            OnPropertyChanged("ImageDisplayingInView");
        }
    }

    /// <summary>
    /// Gets the last status line of the upload, shown under the progress bar.
    /// </summary>
    public string TerminalDataParagraph
    {
        get => terminalDataParagraph;
        private set
        {
            terminalDataParagraph = value;
            OnPropertyChanged("TerminalDataParagraph");
        }
    }

    /// <summary>
    /// Gets or sets the path of the image file opened last.
    /// </summary>
    public string CurrentOpenImgPath { get; set; } = string.Empty;

    /// <summary>
    /// Gets whether the next upload is of this format; sets it when its radio button is checked.
    /// </summary>
    public bool ImageBMPIsChecked
    {
        get => CurrentDevice?.UploadImgProperties.ImageFormatOutput == ImageFormat.Bmp;
        set => SelectFormat(value, ImageFormat.Bmp);
    }

    /// <summary>
    /// Gets whether the next upload is of this format; sets it when its radio button is checked.
    /// </summary>
    public bool ImagePGMIsChecked
    {
        get => CurrentDevice?.UploadImgProperties.ImageFormatOutput == ImageFormat.Pgm;
        set => SelectFormat(value, ImageFormat.Pgm);
    }

    /// <summary>
    /// Gets whether the next upload is of this format; sets it when its radio button is checked.
    /// </summary>
    public bool ImageJPGIsChecked
    {
        get => CurrentDevice?.UploadImgProperties.ImageFormatOutput == ImageFormat.Jpg;
        set => SelectFormat(value, ImageFormat.Jpg);
    }

    /// <summary>
    /// Makes the reader the one whose images the view uploads and shows.
    /// </summary>
    public void SetCurrentDevice(CodeDevice device)
    {
        CurrentDevice = device;
        OnPropertyChanged("CurrentDevice");
    }

    /// <summary>
    /// Takes the reader that sends an image, shows the data it sent, and tells where its image is
    /// written: the reader, the image file and the folder of the image files.
    /// </summary>
    public UploadFileWorkItem GetImageUpdateInformation(CodeDevice device, CodeDevice.DeviceDataArgs args)
    {
        SetCurrentDevice(device);
        CreateNewTerminalDataParagraph(args.buffer);
        return new UploadFileWorkItem(device, new List<string> { device.UploadImgProperties.ImageFileName }, CheckForImageFolders());
    }

    /// <summary>
    /// Creates the folder the uploaded images are written to, when it is missing; returns it with a
    /// separator at its end.
    /// </summary>
    public string CheckForImageFolders()
    {
        Directory.CreateDirectory(ImageFormatFile.pathFolderApplicationData);
        return ImageFormatFile.pathFolderApplicationData + "\\";
    }

    /// <summary>
    /// Shows a status line of the upload.
    /// </summary>
    public void CreateNewTerminalDataParagraph(string valueToDisplay)
    {
        TerminalDataParagraph = valueToDisplay;
    }

    /// <summary>
    /// Gets the main window's view model while this view is shown, otherwise null.
    /// </summary>
    public CodeDeviceViewModel GetCurrentCodeDeviceViewModel()
    {
        return codeDeviceViewModel.CurrentViewModel == this ? codeDeviceViewModel : null;
    }

    private void SelectFormat(bool isChecked, ImageFormat format)
    {
        if (isChecked && CurrentDevice != null)
        {
            CurrentDevice.UploadImgProperties.ImageFormatOutput = format;
        }
    }
}
