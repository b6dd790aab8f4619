/*
 * Receives an image uploaded from a device through a native callback, decodes it for display, and
 * pulls out the XML annotation carried with it. For JPEG that is the comment segment, for PGM the
 * file comment, and for BMP a generated width and height element. That annotation becomes both a
 * bindable tree of TreeViewItems and a flat dictionary of formatted property strings. Upload
 * progress and completion drive visibility properties that swap the progress panel and the main
 * panel, and some of them also read or set values on the shared ImageUploadViewModel. Several
 * backing fields are static, so the file name, the JPEG-item visibility and the size string are
 * shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Linq;
using Bravilio.Mvvm.Domain;
using Bravilio.Mvvm.VMDomain;
using ResourceLibrary.LocalResources;

namespace Bravilio.Mvvm.Model;

public class UploadImageProperties : ViewModel.ViewModelBase<UploadImageProperties>
{
    /// <summary>
    /// Format of the image currently shown; ImageFormatOutput compares against it to decide
    /// CanSaveImage.
    /// </summary>
    public ImageFormat UploadImageSourceFormat = ImageFormat.Unknown;
    /// <summary>
    /// Maps lower-cased XML element names to display labels; the lookups in LoadAnnotationTree and
    /// GetTreeNodeText lower-case the element name before matching.
    /// </summary>
    public Dictionary<string, string> _properNames;

    /// <summary>
    /// Flat parse result: each key is a display label or a composite key (element name plus
    /// breakpoint name), and each value is the list of text lines for it; it is cleared at the
    /// start of every tree load.
    /// </summary>
    public Dictionary<string, List<string>> ParsedImageProperties;
    private static bool hasParsedAlready = false;

    private byte[] _lastImage = [];
    private int _compressionLevel = 50;
    private string _lastImageAnnotation = string.Empty;
    private bool hasClearedTree = false;
    /// <summary>
    /// Size in kilobytes of the stream that is decoded for display, shown with two decimals when
    /// the tree loads.
    /// </summary>
    private decimal _imageLength = 0;

    /// <summary>
    /// These three fields are static, so every instance reads and writes the same message, file
    /// name and size text.
    /// </summary>
    private static string _advancedEditorMessage = string.Empty;
    private static string newFileName = string.Empty;
    private static string _imageSizeString = string.Empty;

    private ImageFormat _imageFormatOutput = ImageFormat.Jpg;
    private string _ProgressText = string.Empty;
    private double progressNumber = 0;
    private bool saveImage = false;
    private ImageFormatFile _lastImageFormat;
    private ImageSource _uploadImageSource;
    private Visibility progressPanelVisibility = Visibility.Collapsed;
    /// <summary>
    /// Static backing field for JpegRelatedItems, shared across instances.
    /// </summary>
    private static Visibility jpgItemVis = Visibility.Visible;

    private Visibility mainPanelVisibility;
    /// <summary>
    /// Starts from the shared device singleton; the CurrentDevice setter writes changes back to it.
    /// </summary>
    private CodeDevice deviceSelected = CurrentDeviceSingleton.Single;

    /// <summary>
    /// Lock handed to WPF through EnableCollectionSynchronization so the binding system takes it
    /// when it reads ImagePropertiesTree.
    /// </summary>
    private static readonly object TreeItemsLock = new object();

    public double ProgressNumber
    {
        get => progressNumber;
        set
        {
            // Notifies only on a real change, so repeated progress values do not refresh the view.
            if (value != progressNumber)
            {
                progressNumber = value;
                OnPropertyChanged("ProgressNumber");
            }
        }
    }

    public Visibility MainPanelVisibility
    {
        get {return mainPanelVisibility;}
        set
        {
            if (value != mainPanelVisibility)
            {
                mainPanelVisibility = value;
                
                // JPEG-related items first follow the main panel, visible with it and collapsed
                // without it.
                JpegRelatedItems = value;

                // The main and progress panels are kept opposite, and the tick marks on the shared
                // ImageUploadViewModel follow the main panel.
                if (value is Visibility.Visible)
                {
                    // If this changes the progress panel, its setter overwrites JpegRelatedItems
                    // with the shared view model's JPGItemsVisibility, replacing the value
                    // assigned just above.
                    ProgressPanelVisibility = Visibility.Collapsed;
                    ViewModelDomainLocator.ImageUploadViewModel.TicksVisibility = Visibility.Visible;
                }
                else
                {
                    ProgressPanelVisibility = Visibility.Visible;
                    ViewModelDomainLocator.ImageUploadViewModel.TicksVisibility = Visibility.Collapsed;
                }
                
                OnPropertyChanged("MainPanelVisibility");
            }
        }
    }
    public Visibility JpegRelatedItems
    {
        get => jpgItemVis;
        set
        {
            if (value != jpgItemVis)
            {
                jpgItemVis = value;
                OnPropertyChanged("JpegRelatedItems");
            }
        }
    }

    public Visibility ProgressPanelVisibility
    {
        get { return progressPanelVisibility; }
        set
        {
            if (value != progressPanelVisibility)
            {
                progressPanelVisibility = value;
                // While progress is showing, JPEG items are hidden; once it hides, they take the
                // visibility held by the shared ImageUploadViewModel.
                if (value is Visibility.Visible)
                    JpegRelatedItems = Visibility.Collapsed;
                else
                {
                    JpegRelatedItems = ViewModelDomainLocator
                        .ImageUploadViewModel.JPGItemsVisibility;
                }
                OnPropertyChanged("JpegRelatedItems");
                OnPropertyChanged("ProgressPanelVisibility");
            }
        }
    }

    public CodeDevice CurrentDevice
    {
        get { return deviceSelected; }
        set
        {
            if (value != deviceSelected)
            {
                deviceSelected = value;
                // Pushes the selection into the singleton so other code reading it sees the same
                // device.
                CurrentDeviceSingleton.Single = deviceSelected;
                OnPropertyChanged("CurrentDevice");
            }
        }
    }

    public ObservableCollection<TreeViewItem> ImagePropertiesTree
    {
        get;
        set;
    }
    public string ImageFileName
    {
        get
        {
            return newFileName;
        }
        set
        {
            if (value != newFileName)
            {
                newFileName = value;
                OnPropertyChanged("ImageFileName");
            }
        }
    }

    public ImageFormat ImageFormatOutput
    {
        get
        {
            return _imageFormatOutput;
        }
        set
        {
            if (value != _imageFormatOutput)
            {
                _imageFormatOutput = value;
            }

            // Runs on every set, even when the value is unchanged, so CanSaveImage is always
            // recomputed: it is true only when the output format equals the shown image's format,
            // e.g. shown Jpg with output Bmp gives false.
            CanSaveImage = _imageFormatOutput == UploadImageSourceFormat;
            OnPropertyChanged("ImageFormatOutput");
        }
    }

    public int CompressionLevel
    {
        get => _compressionLevel;
        set
        {
            if (value != _compressionLevel)
            {
                _compressionLevel = value;
            }
            // Unlike ProgressNumber, this setter and the next two raise change notification even
            // when the value is unchanged.
            OnPropertyChanged("CompressionLevel");
        }
    }

    public ImageSource UploadImageSource
    {
        get
        {
            return _uploadImageSource;
        }
        set
        {
            if (value != _uploadImageSource)
            {
                _uploadImageSource = value;
            }
            OnPropertyChanged("UploadImageSource");
        }
    }

    public string ProgressText
    {
        get => _ProgressText;
        set
        {
            if (value != _ProgressText)
            {
                _ProgressText = value;
            }
            OnPropertyChanged("ProgressText");
        }
    }

    public bool CanSaveImage
    {
        get { return saveImage; }
        set
        {
            if (value != saveImage)
            {
                saveImage = value;
                OnPropertyChanged("CanSaveImage");
            }
        }
    }

    public UploadImageProperties()
    {
        // The buffered-file record starts typed as JPEG with an empty buffer;
        // WriteToTemporaryImageFormatFile uses its FileName and status flag.
        _lastImageFormat = new ImageFormatFile()
        {
            LastImage = ImageFormatFile.ImageFormatJPG,
            BufferedContent = []
        };

        ParsedImageProperties = [];

        ImagePropertiesTree = [];
        // Registers TreeItemsLock with WPF so the bound tree can be synchronized with the binding
        // system under that lock.
        BindingOperations.EnableCollectionSynchronization(ImagePropertiesTree, TreeItemsLock);
        // Raw annotation tag names map to either localized resource strings or fixed English
        // labels; the final entry joins three resource labels with colons.
        _properNames = new Dictionary<string, string>
        {
            { "unitinformationproperties", "Unit Information" },
            { "unitserialno", "Unit Serial Number" },
            { "firmwareversion", "Firmware Version" },
            { "capture", ImagePropertiesRes.capture },
            { "agcMode", "AGC Mode" },
            { "imageQuality", "Image Quality" },
            { "fwDecodeTimeout", "Firmware Decode Timeout" },

            { "decode", ImagePropertiesRes.decode },
            { "decoderversion", "Decoder Version" },
            { "decodefield", "Decode Field" },
            { "decodetimelimit", "Decode Time Limit" },
            { "docellphonedetection", "Cell Phone Detection" },
            { "detectcellphone", "Detect Cell Phone" },
            { "time", ImagePropertiesRes.time },
            { "timelimit", ImagePropertiesRes.timelimit },

            { "illum", ImagePropertiesRes.illum},
            { "exposure", ImagePropertiesRes.exposure},
            { "gain", ImagePropertiesRes.gain},
            { "column", ImagePropertiesRes.column},
            { "global", ImagePropertiesRes.global},
            { "dc", ImagePropertiesRes.dc},
            { "agc", ImagePropertiesRes.agc},
            { "maxvalues", ImagePropertiesRes.maxvalues},
            { "minvalues", ImagePropertiesRes.minvalues},
            { "field", ImagePropertiesRes.field},
            { "mid", ImagePropertiesRes.mid},
            { "brightness", ImagePropertiesRes.brightness},
            { "bright", ImagePropertiesRes.brightness},
            { "nextbrightness", ImagePropertiesRes.nextbrightness},
            { "edge", ImagePropertiesRes.edge},
            { "quality_percent", ImagePropertiesRes.quality_percent},
            { "qual", ImagePropertiesRes.quality_percent},
            { "size", ImagePropertiesRes.size},
            { "imagewidth", ImagePropertiesRes.imagewidth},
            { "imageheight", ImagePropertiesRes.imageheight},
            { "imagesize", ImagePropertiesRes.imagesize},
            { "decodetime", ImagePropertiesRes.decodetime},
            { "decodestatus", ImagePropertiesRes.decodestatus},
            { "pixels", ImagePropertiesRes.pixels},
            { "width", ImagePropertiesRes.width},
            { "height", ImagePropertiesRes.height},
            { "linedelta", ImagePropertiesRes.linedelta},
            { "x", ImagePropertiesRes.x},
            { "y", ImagePropertiesRes.y},
            { "resolution", ImagePropertiesRes.resolution},
            { "agcmode", ImagePropertiesRes.agcmode},
            { "percentvalue", ImagePropertiesRes.percentvalue},
            { "lastpercentvalue", ImagePropertiesRes.lastpercentvalue},
            { "exposurevalue", ImagePropertiesRes.exposurevalue},
            { "nextexposurevalue", ImagePropertiesRes.nextexposurevalue},
            { "gainvalue", ImagePropertiesRes.gainvalue},
            { "nextgainvalue", ImagePropertiesRes.nextgainvalue},
            { "illumvalue", ImagePropertiesRes.illumvalue},
            { "nextillumvalue", ImagePropertiesRes.nextillumvalue},
            { "lastdecodetimeout", ImagePropertiesRes.lastdecodetimeout},
            { "lastquality", ImagePropertiesRes.lastquality},
            { "lastbrightness", ImagePropertiesRes.lastbrightness},
            { "agcscalepercent", ImagePropertiesRes.agcscalepercent},
            { "decodetimeout", ImagePropertiesRes.decodetimeout},
            { "region", ImagePropertiesRes.region},
            { "bestfield", ImagePropertiesRes.bestfield},
            { "dwoi", ImagePropertiesRes.dwoi},
            { "illumination", ImagePropertiesRes.illumination},
            { "fullImageWidth", "Full Image Width" },
            { "field0", ImagePropertiesRes.field0},
            { "fullimageWidth", "Full Image Width" },
            { "field1", ImagePropertiesRes.field1},
            { "fullimagewidth", "Full Image Width" },
            { "agcsettings", "AGC Settings" },
            { "agcdesiredvalue", "AGC Desired Value" },
            { "agcroileft", "AGC ROI Left" },
            { "agcroitop", "AGC ROI Top" },
            { "agcroiwidth", "AGC ROI Width" },
            { "agcroiheight", "AGC ROI Height" },
            { "agcresultvalue", "AGC Result Value" },
            { "percent", ImagePropertiesRes.percent },
            { "nextpercentvalue", "Next Percent Value" },

            { "scene", ImagePropertiesRes.scene },
            { "imagequality", "Image Quality" },
            { "fwdecodetimeout", "Firmware Decode Timeout" },

            {"curvezerogrouping", "Curve 0"},
            {"curveonegrouping", "Curve 1"},
            {"curvetwogrouping", "Curve 2"},
            { "breakpoint000", ImagePropertiesRes.breakpoint000 },
            { "breakpoint020", ImagePropertiesRes.breakpoint020 },
            { "breakpoint040", ImagePropertiesRes.breakpoint040 },
            { "breakpoint060", ImagePropertiesRes.breakpoint060 },
            { "breakpoint080", ImagePropertiesRes.breakpoint080 },
            { "breakpoint100", ImagePropertiesRes.breakpoint100 },
            { "curve0", ImagePropertiesRes.curve0 },
            { "curve1", ImagePropertiesRes.curve1 },
            { "curve2", ImagePropertiesRes.curve2 },
            { "filename", ImagePropertiesRes.filename },
            { "imagefileproperties", $"{ImagePropertiesRes.imagewidth}:{ImagePropertiesRes.imageheight}:{ImagePropertiesRes.imagesize}" },
        };
    }

    /// <summary>
    /// Native callback for a finished upload: the bytes behind the pointer are copied into a
    /// managed array at once, so nothing afterwards reads native memory.
    /// </summary>
    public void CompletedImagedUploadCallback(nint imageData, uint imageDataLength, string imageType)
    {
        byte[] receivedBytes = new byte[imageDataLength];
        // Marshal.Copy takes an int count, so the unsigned length is narrowed here.
        Marshal.Copy(imageData, receivedBytes, 0, (int)imageDataLength);
        MemoryStream memStream = new(receivedBytes);

        // Showing the main panel also collapses the progress panel and shows the tick marks.
        MainPanelVisibility = Visibility.Visible;

        BitmapSource img;
        ImageFormat newEnumFormat;
        // The type string is matched case-insensitively, so "JPEG" maps to Jpg, while "jpg" or any
        // other unlisted text becomes Unknown.
        string inpStr = imageType.ToLower();
        switch (inpStr)
        {
            case "raw":
                newEnumFormat = ImageFormat.Raw;
                break;
            case "pgm":
                newEnumFormat = ImageFormat.Pgm;
                break;
            case "jpeg":
                newEnumFormat = ImageFormat.Jpg;
                break;
            case "bmp":
                newEnumFormat = ImageFormat.Bmp;
                break;
            default:
                newEnumFormat = ImageFormat.Unknown;
                break;
        }

        // Assigning the output format also recomputes CanSaveImage against the previous image's
        // format, because UploadImageSourceFormat is only updated further down.
        ImageFormatOutput = newEnumFormat;

        //JPEG
        if (ImageFormatOutput == ImageFormat.Jpg)
        {
            // FindJPEGHeader returns 0 both when the signature sits at the very start and when it
            // is not found, so either case writes the raw bytes to a temporary file; a signature
            // found at a later offset skips the write.
            memStream.Position = FindJPEGHeader(memStream);
            if (memStream.Position == 0)
            {
                WriteToTemporaryImageFormatFile(ImageFormat.Jpg, receivedBytes);
            }

            // The comment segment is searched in the whole received buffer, not from the header
            // offset.
            _lastImageAnnotation = ReadJpegAnnotation(receivedBytes);
        }
        else
        {
            //BMP
            if (ImageFormatOutput == ImageFormat.Bmp)
            {
                // A BMP has no embedded annotation, so one is built from the decoded size; if
                // decoding fails this is null and LoadAnnotationTree returns at its first check.
                _lastImageAnnotation = ReadBmpAnnotation(receivedBytes);
                WriteToTemporaryImageFormatFile(ImageFormat.Bmp, receivedBytes);
            }
            else
            {
                // PGM bytes are decoded by PixelMap and re-encoded as BMP into a fresh stream, so
                // the display path below receives a BMP.
                if (ImageFormatOutput == ImageFormat.Pgm) //PGM always converts to bitmap.
                {
                    PixelMap pgmImage = new(new MemoryStream(receivedBytes));

                    memStream = new MemoryStream();
                    pgmImage.GreyMap.Save(memStream, System.Drawing.Imaging.ImageFormat.Bmp);
                    memStream.Position = 0;

                    if (_imageLength == 0)
                    {
                        decimal size = (memStream.Length > 0)
                            ? ((decimal)memStream.Length) / 1024
                            : 0;

                        _imageLength = size;
                    }

                    // Skips the first two characters of the PGM comment; a comment shorter than
                    // two characters makes this range throw.
                    _lastImageAnnotation = pgmImage.Comment[2..^0];

                    WriteToTemporaryImageFormatFile(ImageFormat.Pgm, receivedBytes);
                }
            }
        }

        // Recomputed for every format from whichever stream will be displayed: 51200 bytes gives
        // 50.00 KB. For Raw and Unknown this is the received buffer unchanged.
        _imageLength = (memStream.Length > 0) ? ((decimal)memStream.Length) / 1024 : 0;


        // OnLoad makes the decoder read all pixels now, so the stream is no longer needed; bytes
        // no installed decoder recognizes make this throw.
        img = BitmapFrame.Create(memStream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
        UploadImageSource = img;
        // Recorded after ImageFormatOutput was set, so the next output-format change compares
        // against this image, and saving is enabled regardless.
        UploadImageSourceFormat = ImageFormatOutput;
        CanSaveImage = true;

        ((DispatcherObject)Application.Current)
            .Dispatcher.Invoke(new System.Action(() =>
            {
                LoadAnnotationTree();
                hasParsedAlready = !hasParsedAlready;
            }));
    }

    /// <summary>
    /// Positive values show "uploading N% ..." and switch to the progress panel; zero or negative
    /// values only reset the number and text and leave the panels as they are.
    /// </summary>
    public void ImageUploadProgress(int progress)
    {
        if(progress > 0)
        {
            ProgressText = $"{MainWindowRes.StatusUploadingImage}{progress}% ...";
            MainPanelVisibility = Visibility.Collapsed;
            ProgressNumber = progress;
        }
        else
        {
            ProgressNumber = 0;
            
            ProgressText = string.Empty;
        }
    }

    /// <summary>
    /// Parses the last annotation as XML under a "property" root: top-level elements fill
    /// ParsedImageProperties, AddNode builds the visible tree from the same XML, and a trailing
    /// size item is appended at the root.
    /// </summary>
    private void LoadAnnotationTree()
    {
        // Nothing is cleared when there is no annotation, so the previous tree stays visible.
        if (string.IsNullOrEmpty(_lastImageAnnotation))
            return;

        bool clearTree = ImagePropertiesTree.Count > 0;

        ImagePropertiesTree.Clear();
        ParsedImageProperties.Clear();
        bool hasimagebytes = false;

        string kbsize = $"{_imageLength:n2}";
        // An annotation of exactly "<property></property>" marks a cleared tree: the size text
        // becomes 0.00 and the method returns before parsing.
        hasClearedTree = _lastImageAnnotation == "<property></property>";

        if (hasClearedTree)
            kbsize = "0.00";

        clearTree = clearTree && !hasClearedTree;

        // Carriage returns, tabs and '#' become spaces, and characters outside the XML character
        // set are dropped, so "#<property>...\r" trims to "<property>..." before parsing.
        _lastImageAnnotation = RemoveInvalidXmlChars(_lastImageAnnotation.Replace('\r', ' ')
                .Replace('\t', ' ').Replace('#', ' ').Trim());
        
        if (_lastImageAnnotation.Length == 0 || (clearTree && _lastImageAnnotation.Length == 0))
            return;

        // Only text that begins exactly with "<property>" is parsed; text that still is not
        // well-formed XML makes LoadXml throw on the dispatcher thread.
        if (!_lastImageAnnotation.StartsWith("<property>") || hasClearedTree)
            return;

        XmlDocument xmlDoc = new();
        xmlDoc.LoadXml(_lastImageAnnotation);

        if (ImagePropertiesTree.Count > 0)
            ImagePropertiesTree.Clear();

        // Collects curve items from ProcessCurveNode and becomes the trailing size item added at
        // the end.
        TreeViewItem child = new();

        XmlNode node = xmlDoc.SelectSingleNode("/property");
        // Each top-level element produces at most one dictionary entry: elements with several
        // child nodes are flattened into a list of label-and-value strings, and others contribute
        // their text.
        foreach (XmlNode childNode in node)
        {
            List<string> internalItems = [];

            // An element holding only text has exactly one child node, a text node, so it takes
            // the else branch below.
            if (childNode.ChildNodes.Count > 1)
            {
                foreach (XmlNode internalNode in childNode.ChildNodes)
                {
                    var properNodeName = _properNames.ContainsKey(internalNode.Name.ToLowerInvariant())
                        ? _properNames[internalNode.Name.ToLowerInvariant()]
                        : internalNode.Name;
                    // Taken when the element is empty or its first child has no value, which
                    // includes a first child that is itself an element, since element nodes have a
                    // null Value.
                    if (internalNode.FirstChild is null || string.IsNullOrEmpty(internalNode.FirstChild?.Value))
                    {
                        // An empty element whose label is exactly "decodeSettings" is listed by
                        // name only.
                        if (internalNode.FirstChild is null && properNodeName.Equals("decodeSettings"))
                        {
                            internalItems.Add(properNodeName);
                        }
                        else
                        {
                            //Need to add each node attribute propertyTag to a list here.
                            if (internalNode.Name.ToLowerInvariant().StartsWith("breakpoint"))
                            {
                                string propertyTagValue = internalNode.Attributes[0].Value;

                                ParsedImageProperties[$"{childNode.Name}{internalNode.Name}"] = [$"< {childNode.Name}{internalNode.Name} propertyTag ={quote}{propertyTagValue}{quote} />"];
                            }

                            // Every other empty element is listed as its label followed by its
                            // first attribute, as FormatXmlAttributeHelper builds it.
                            internalItems.Add(FormatXmlAttributeHelper(properNodeName, internalNode));
                        }
                    }
                    else
                    {
                        // Elements whose first child is non-empty text are formatted by
                        // ProcessChildNodes as "Label: value".
                        string properChildName = ProcessChildNodes(internalNode, properNodeName);

                        internalItems.Add(properChildName);
                    }
                }
            }
            else
            {
                // A single-child element contributes its text, e.g.
                // <unitserialno>1234</unitserialno> gives ["1234"]; an element with no children
                // gives an empty InnerText.
                internalItems.Add(childNode.FirstChild?.Value ?? childNode.InnerText);
            }

            string properName = _properNames.ContainsKey(childNode.Name.ToLowerInvariant())
                ? _properNames[childNode.Name.ToLowerInvariant()]
                : childNode.Name;

            // Elements with attributes, or whose label is already a key, are relabeled; curve
            // elements instead get their own entry built from stored breakpoints and skip the rest
            // of the loop. Any exception here silently drops the element.
            if (childNode.OuterXml.Contains("=\"") || ParsedImageProperties.ContainsKey(properName))
            {
                try
                {
                    if (!properName.ToLower().Contains("curve"))
                    {
                        // With no attributes the relabel takes the element's opening tag, e.g.
                        // label "L" for <ImageWidth>640</ImageWidth> becomes "L <ImageWidth"; that
                        // form is what IsSpecialCase tests for.
                        properName = FormatXmlAttributeHelper(properName, childNode);
                    }
                    else
                    {
                        ProcessCurveNode(childNode, internalItems, properName, child);
                        continue;
                    }
                }
                catch (Exception)
                {
                    continue;
                }
            }

            // Single-value entries: the four labels IsDecimalValue accepts are stored at once;
            // special-case labels are also merged into an aggregate entry by HandleSpecialCase and
            // then still stored under their own label below.
            if (internalItems.Count == 1)
            {
                string possibleHexValue = internalItems.FirstOrDefault();

                if (IsDecimalValue(properName))
                {
                    ParsedImageProperties.Add(properName, internalItems);
                    continue;
                }

                var hasaddedspecialcase = true;
                if (IsSpecialCase(properName))
                {
                    HandleSpecialCase(properName, possibleHexValue);

                    hasaddedspecialcase = false;
                }

                if(hasaddedspecialcase)
                    internalItems[0] = possibleHexValue;
            }

            // A label that is still already present keeps its first value, and the later element
            // is not stored.
            if (!ParsedImageProperties.ContainsKey(properName))
                ParsedImageProperties.Add(properName, internalItems);
        }

        // The visible tree is built from the XML independently of the dictionary; the TreeView
        // argument is only passed along through AddNode's recursion.
        AddNode(node, null, new TreeView());

        // The root-level size item is appended after all annotation nodes, so it always appears
        // last.
        child.Items.Clear();
        child.Header = hasimagebytes ? kbsize : _imageSizeString;
        ImagePropertiesTree.Add(child);
    }

    /// <summary>
    /// Returns "Label: text" for an element whose first child is text. When the first child is an
    /// element, it returns the label followed by tab-indented "name: value" lines, one per
    /// grandchild, e.g. label "X" over &lt;a&gt;1&lt;/a&gt; gives "X\n\ta: 1\n".
    /// </summary>
    private static string ProcessChildNodes(XmlNode childNode, string properChildName)
    {
        bool hasgranchildren = false;
        string output = string.Empty;
        string properInternalName = string.Empty;

        // A null Value means the first child is an element rather than text.
        if (childNode.FirstChild.Value is null)
        {
            if (childNode.ChildNodes.Count == 0)
                return properChildName;

            hasgranchildren = true;
            string grandProper = string.Empty;
            foreach (XmlNode grandChildNode in childNode.ChildNodes)
            {
                string grandName = grandChildNode.Name;
                if (grandChildNode.FirstChild is not null)
                {
                    string moreProperGrandName = string.Empty;
                    bool hasmoreatt = false;

                    // A grandchild with several children writes one "name: value" line per child,
                    // each taken from that child's first text, then its own name on a further
                    // line.
                    if (grandChildNode.HasChildNodes && grandChildNode.ChildNodes.Count > 1)
                    {
                        hasmoreatt = true;

                        foreach (XmlNode? fourthNode in grandChildNode)
                        {
                            properInternalName = fourthNode.FirstChild.Value;

                            grandProper += $"\t{grandName}: {properInternalName}\n";
                        }

                        moreProperGrandName += '\n';
                    }

                    if (hasmoreatt)
                        grandProper += $"\t{grandName}\n {moreProperGrandName}";
                    else
                    {
                        properInternalName = grandChildNode.FirstChild.Value;
                        
                        grandProper += $"\t{grandName}: {properInternalName}\n";
                    }
                }
            }

            output += grandProper;
        }

        if (hasgranchildren)
            return properChildName += "\n" + output;

        // Reached only when the first child carries a value, which is taken as the element's text.
        properInternalName = childNode.FirstChild.Value;

        return properChildName + ": " + properInternalName;
    }
    
    /// <summary>
    /// Rebuilds a curve element from the breakpoint entries stored during parsing. It generates one
    /// name per list item, stepping by 20: three items give breakpoint000, breakpoint020 and
    /// breakpoint040. It then gathers the matching stored lines, stores the joined result under the
    /// curve's label and adds it as a tree item.
    /// </summary>
    private void ProcessCurveNode(XmlNode node, List<string> internalItems, string properNodeName, TreeViewItem treeChild)
    {
        StringBuilder properCurveStringBuilder = new();
        int index = 0;
        List<string> gpAttribs = [];

        foreach (string curveChild in internalItems)
        {
            gpAttribs.Add($"breakpoint{index:D3}");
            index += 20;
        }
        
        foreach (string gpAtt in gpAttribs)
        {
            if (ParsedImageProperties.ContainsKey(node.Name + gpAtt))
            {
                foreach (string curveChild in ParsedImageProperties[node.Name + gpAtt])
                {
                    // Removes every occurrence of the curve's element name, so "<
                    // curve0breakpoint020 propertyTag =..." becomes "< breakpoint020 propertyTag
                    // =...".
                    string properCurveString = curveChild.Replace(node.Name, "");
                    properCurveStringBuilder.AppendLine(properCurveString);
                }
            }
        }

        ParsedImageProperties[properNodeName] = [$"{properNodeName} <{node.Name} Value = {properCurveStringBuilder}/>"];

        ((ItemsControl)treeChild).Items.Add(new TreeViewItem
                { Header = ParsedImageProperties[properNodeName][0] });
    }

    /// <summary>
    /// True for the four resource labels whose single value is stored as-is, bypassing special-case
    /// handling.
    /// </summary>
    private static bool IsDecimalValue(string properNodeName)
    {
        return properNodeName == ImagePropertiesRes.imagewidth ||
            properNodeName == ImagePropertiesRes.imageheight || properNodeName == ImagePropertiesRes.imagesize
            || properNodeName == ImagePropertiesRes.capture;
    }

    /// <summary>
    /// Matches literal English labels from the name table plus the relabeled "Label &lt;Tag" forms
    /// that FormatXmlAttributeHelper produces for attribute-less size elements; the comparison is
    /// exact except for the full-image-width test.
    /// </summary>
    private static bool IsSpecialCase(string properNodeName)
    {
        return properNodeName is 
            "Unit Serial Number" or 
            "Firmware Version" or 
            "CaptureTime" ||
            properNodeName.ToLower() == "fullimagewidth" ||
            properNodeName is "Image Width <ImageWidth" 
            or "Image Height <ImageHeight" or "Image Size <ImageSize";
    }

    /// <summary>
    /// Merges a value into an aggregate entry. Size labels go to "imagefileproperties", and
    /// everything else goes to "unitinformationproperties". The newest line comes first, and the
    /// earlier lines are joined into one following string.
    /// </summary>
    private void HandleSpecialCase(string properNodeName, string possibleHexValue)
    {
        if (properNodeName is "Image Width <ImageWidth" or "Image Height <ImageHeight"
            or "Image Size <ImageSize")
        {

            if (ParsedImageProperties.TryGetValue("imagefileproperties", out var value))
            {
                StringBuilder imageSizePropertiesTemp = new();
                foreach (string iSize in value)
                    imageSizePropertiesTemp.AppendLine(iSize);
                // On a second call the list becomes [new line, "\r\n" + old lines each ending in a
                // newline], so earlier values collapse into one string.
                ParsedImageProperties["imagefileproperties"] =
                [
                    properNodeName + " Value = " + possibleHexValue + "/>",
                    $"\r\n{imageSizePropertiesTemp}"
                ];
            }
            else
                ParsedImageProperties["imagefileproperties"] =
                [
                    properNodeName + " Value = " + possibleHexValue + "/>"
                ];

            return;
        }
        
        if(_properNames.ContainsKey(properNodeName)) _ = _properNames[properNodeName];

        if (ParsedImageProperties.ContainsKey("unitinformationproperties"))
        {
            StringBuilder imageSizePropertiesTemp = new();
            foreach (string iSize in ParsedImageProperties["unitinformationproperties"])
                imageSizePropertiesTemp.AppendLine(iSize);

            ParsedImageProperties["unitinformationproperties"] =
            [
                $"{properNodeName} <{properNodeName} Value = {possibleHexValue}/>",
                $"\r\n{imageSizePropertiesTemp}"
            ];
        }
        else
            ParsedImageProperties["unitinformationproperties"] =
            [
                $"{properNodeName} <{properNodeName} Value = {possibleHexValue}/>"
            ];
    }

    /// <summary>
    /// Filters the text to characters XmlConvert.IsXmlChar accepts. Each UTF-16 unit is tested
    /// alone, so both halves of a surrogate pair are removed.
    /// </summary>
    private static string RemoveInvalidXmlChars(string text)
    {
        // From xml spec valid chars: 
        // #x9 | #xA | #xD | [#x20-#xD7FF] | [#xE000-#xFFFD] | [#x10000-#x10FFFF]     
        // any Unicode character, excluding the surrogate blocks, FFFE, and FFFF.

        List<char> cutChars = [.. text.Where(XmlConvert.IsXmlChar)];
        return new string(cutChars.ToArray());
    }

    /// <summary>
    /// Builds "Label attr value" from the element's serialized XML. For &lt;gain
    /// mode="auto"&gt;4&lt;/gain&gt;, the second space-separated piece is cut at '&gt;' and its
    /// quotes are removed to give mode=auto, which becomes "mode auto", so the result is "L mode
    /// auto". Only the first attribute is read, and a value containing spaces is cut at its first
    /// space.
    /// </summary>
    private static string FormatXmlAttributeHelper(string properNodeName, XmlNode node)
    {
        const char splitEquals = '=';

        string[] nodesplit = node.OuterXml.Split(' ');
        string attributestringvalue = nodesplit.Length > 1 ? nodesplit[1] : nodesplit[0];
        attributestringvalue = attributestringvalue.Split('>').First().Replace("\"", "");

        // Attribute text containing propertyTag keeps its '='.
        if (!attributestringvalue.Contains("propertyTag"))
        {
            attributestringvalue = attributestringvalue.Replace(splitEquals, ' ');
        }

        return properNodeName + " " + attributestringvalue;
    }

    const char quote = '\u0022';

    /// <summary>
    /// Recursively mirrors the XML into TreeViewItems, adding at the tree root when treeNode is
    /// null and otherwise under treeNode. Only children that have children of their own become
    /// items, except under an element whose name starts with "curve", where every child is added;
    /// every created item is expanded.
    /// </summary>
    public void AddNode(XmlNode node, TreeViewItem treeNode, TreeView treeView)
    {
        foreach (XmlNode childNode in node.ChildNodes)
        {
            if (childNode.HasChildNodes || node.Name.StartsWith("curve"))
            {
                TreeViewItem childTreeNode = new()
                {
                    Header = GetTreeNodeText(childNode) ?? childNode.Name
                };

                if (treeNode == null)
                {
                    ImagePropertiesTree.Add(childTreeNode);
                }
                else
                {
                    treeNode.Items.Add(childTreeNode);
                }

                if (childNode.HasChildNodes)
                {
                    AddNode(childNode, childTreeNode, treeView);
                }

                childTreeNode.IsExpanded = true;
            }
        }
    }
    /// <summary>
    /// Builds an item header: the label, then the first attribute's value (prefixed "= " for
    /// breakpoints), then ": " and the inner text unless the element is a grandparent. &lt;gain
    /// mode="auto"&gt;4&lt;/gain&gt; gives "L auto: 4", and &lt;breakpoint020 propertyTag="7"/&gt;
    /// gives "L = 7".
    /// </summary>
    private string GetTreeNodeText(XmlNode xmlNode)
    {
        StringBuilder stringBuilder = new();
        string properNodeName = _properNames.ContainsKey(xmlNode.Name.ToLowerInvariant())
            ? _properNames[xmlNode.Name.ToLowerInvariant()]
            : xmlNode.Name;

        stringBuilder.Append(properNodeName);
        
        if (xmlNode.Attributes.Count > 0)
        {
            stringBuilder.Append(' ');

            if(xmlNode.Name.StartsWith("breakpoint")) { stringBuilder.Append("= "); }

            stringBuilder.Append(xmlNode.Attributes[0].Value);
        }

        if (!IsGrandparentNode(xmlNode))
        {
            if(!xmlNode.Name.StartsWith("breakpoint"))
                stringBuilder.Append(": ");

            stringBuilder.Append(xmlNode.InnerText);
        }

        return stringBuilder.ToString();
    }

    /// <summary>
    /// True when some child has children of its own; &lt;a&gt;&lt;b&gt;1&lt;/b&gt;&lt;/a&gt; counts
    /// because b holds a text node, while &lt;b&gt;1&lt;/b&gt; alone does not.
    /// </summary>
    private static bool IsGrandparentNode(XmlNode xmlNode) => 
        xmlNode.ChildNodes.Cast<XmlNode>().Any(child => child.HasChildNodes);
    
    /// <summary>
    /// When opened from a button click, replaces the given stream with one over the buffered
    /// content (kept in _lastImage), or over the previous image if the buffer is empty, positioned
    /// at the JPEG signature; otherwise the given stream is returned unchanged.
    /// </summary>
    private MemoryStream CreateBackupByteStream(bool openFromButtonClick, MemoryStream byteStream)
    {
        if (openFromButtonClick)
        {
            if (_lastImageFormat.BufferedContent.Length != 0)
                _lastImage = _lastImageFormat.BufferedContent;

            byteStream = new MemoryStream(_lastImage);
            byteStream.Position = FindJPEGHeader(byteStream);
        }

        return byteStream;
    }

    /// <summary>
    /// Saves the bytes through the buffered-file record and returns the new file name, which is
    /// cleared first. The record's status flag is false while saving and set true afterwards. An
    /// empty or null buffer returns an empty name at once.
    /// </summary>
    private string WriteToTemporaryImageFormatFile(ImageFormat imageType, byte[] bufferedContents)
    {
        ImageFileName = string.Empty;

        _lastImageFormat.FileUploadCompletedStatusAlsoDone = false;
        if (bufferedContents is null || bufferedContents.Length == 0)
        {
            _lastImageFormat.FileUploadCompletedStatusAlsoDone = true;
            return ImageFileName;
        }

        if (bufferedContents is not null)
        {
            try
            {
                ImageFileName = _lastImageFormat.SaveNewFileExtensionAllToFile(bufferedContents, 
                    _lastImageFormat.FileName, imageType);
                _advancedEditorMessage = $"The new temporary file location for the uploaded {imageType} file is {ImageFileName}";

                string size = FileSizesFormatString.SizeSuffix(bufferedContents.Length, 2);
                string stripTags = $"<Message>{_advancedEditorMessage}, Size: {size}</Message>";
            }
            catch(FileNotFoundException exn)
            {
                // Only a missing-file error is shown, with the stack trace as the window title;
                // any other exception propagates and leaves the status flag false.
                MessageBox.Show(exn.Message, exn.StackTrace);
            }
        }

        _lastImageFormat.FileUploadCompletedStatusAlsoDone = true;
        return ImageFileName;
    }

    /// <summary>
    /// Scans every offset for the eight-byte signature and returns the first match, or 0 when the
    /// stream is null, shorter than eight bytes or has no match. The stream's position is left
    /// wherever the last read stopped, so callers set it from the result.
    /// </summary>
    public static long FindJPEGHeader(MemoryStream memStream)
    {
        if (memStream is null)
            return 0;
        
        byte[] header = [0xFF, 0xD8, 0xFF, 0xE0, 0x00, 0x10, 0x4A, 0x46];
        byte[] buffer = new byte[header.Length];

        for (long i = 0; i <= memStream.Length - header.Length; i++)
        {
            memStream.Position = i;
            memStream.Read(buffer, 0, header.Length);
            if (buffer.SequenceEqual(header))
            {
                return i;
            }
        }

        return 0;
    }
    /// <summary>
    /// Returns the text of the first comment segment. Its two length bytes are big-endian and
    /// include themselves, hence the minus two: FF FE 00 0A yields 8 ASCII bytes starting four
    /// bytes after the marker.
    /// </summary>
    private static string ReadJpegAnnotation(byte[] image)
    {
        for (var i = 0; i < image.Length - 4; i++)
        {
            if (image[i] == 0xFF && image[i + 1] == 0xFE) // Comment marker
            {
                var length = (image[i + 2] << 8) + image[i + 3] - 2; // Calculate comment length
                // A segment reaching or passing the end of the buffer yields an empty string,
                // which LoadAnnotationTree then ignores.
                if (i + 4 + length >= image.Length) // Check if the length is valid
                {
                    return "";
                }

                var comment = Encoding.ASCII.GetString(image, i + 4, length);
                return comment;
            }
        }

        return ""; // Return empty string if no comment found
    }

    /// <summary>
    /// Decodes the bitmap only to read its size and returns an indented "property" element holding
    /// ImageWidth and ImageHeight. Its line breaks are later turned into spaces before parsing.
    /// </summary>
    private static string ReadBmpAnnotation(byte[] image)
    {
        try
        {
            using (var stream = new MemoryStream(image))
            using (var img = System.Drawing.Image.FromStream(stream))
            {
                XElement xml = new("property", new XElement("ImageWidth", img.Width.ToString()),
                    new XElement("ImageHeight", img.Height.ToString()));
                return xml.ToString();
            }
        }
        catch (Exception exn)
        {
            // Failure shows a message and returns null, which makes LoadAnnotationTree return at
            // its first check.
            MessageBox.Show(exn.Message + " - ReadBmpAnnotation");
            return null;
        }
    }

    /// <summary>
    /// Wraps the current bitmap in a 90-degree rotation; each call nests another transform, so four
    /// calls restore the original orientation. A source that is not a BitmapSource is left alone.
    /// </summary>
    public void RotateImage()
    {
        if (UploadImageSource is BitmapSource image)
        {
            TransformedBitmap rotatedImage = new(image, new RotateTransform(90)); // Rotates 90 degrees
            UploadImageSource = rotatedImage; // Update the displayed image
        }
    }
}
