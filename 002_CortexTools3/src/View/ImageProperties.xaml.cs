/*
 * Shows an image's annotation in a WPF window, either as plain text or, when it is a `<property>`
 * XML block, as a tree of localized property names and values. Setting Annotation chooses the
 * view; for XML it calls LoadAnnotationTree, which fills ParsedImageProperties, builds the
 * TreeView through the recursive AddNode, and appends an image-size row computed from Length.
 * GetTreeNodeText maps tag names to display names through _properNames and, while the tree is
 * built, records hex-decoded values in ImageNameAndData. Length must be set before Annotation,
 * because the size row is computed during parsing. The window position is restored from
 * AppSettings in the constructor and saved when the window closes.
 */
using Bravilio.Mvvm.Domain;
using ResourceLibrary;
using ResourceLibrary.LocalResources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace CortexTools3.View
{
    /// <summary>
    /// Interaction logic for ImageProperties.xaml
    /// </summary>
    public partial class ImageProperties : Window
    {
        #region Private Fields

        /// <summary>
        /// Static, so it is shared by every instance; it holds the last "Size: ..." text and is
        /// reused as the size row when a later load has no size of its own.
        /// </summary>
        private static string _imageSizeString = string.Empty;
        /// <summary>
        /// Static, so setting Compression on one window changes it for every instance; it starts as
        /// Base64.
        /// </summary>
        private static ImageFormat _imageCompression = ImageFormat.Base64;
        private static string fileNameInView = string.Empty;
        /// <summary>
        /// Read only by LoadAnnotationTree, which formats it with "n2" in the current culture and
        /// appends " KB", e.g. 12.5 becomes "12.50 KB".
        /// </summary>
        private decimal _imageLength;
        private string _annotation;
        /// <summary>
        /// True after the annotation was exactly the empty `&lt;property&gt;&lt;/property&gt;`
        /// block; while true, no XML is parsed.
        /// </summary>
        private bool hasClearedTree;

        #endregion Private Fields

        #region Public Fields

        /// <summary>
        /// Maps lowercase XML tag names to localized display names; tags are lowercased before
        /// lookup, and tags not found are shown by their raw name. The "size" entry is overwritten
        /// with the size text on each load that has a size.
        /// </summary>
        public Dictionary<string, string> _properNames;
        /// <summary>
        /// Lowercase tag name to the decimal text of its hex-decoded value, filled by
        /// GetTreeNodeText; only the first value per tag is kept, and LoadAnnotationTree does not
        /// clear it.
        /// </summary>
        public Dictionary<string, string> ImageNameAndData;
        /// <summary>
        /// Display name of each top-level element under `&lt;property&gt;` mapped to its value
        /// strings; cleared at the start of every load.
        /// </summary>
        public Dictionary<string, List<string>> ParsedImageProperties;

        #endregion Public Fields

        #region Public Constructors

        public ImageProperties()
        {
            // The controls must exist before anything else runs, since the Annotation setter and
            // LoadAnnotationTree use AnnotationTree and AnnotationText.
            InitializeComponent();
            ImageNameAndData = new Dictionary<string, string>();
            ParsedImageProperties = new Dictionary<string, List<string>>();

            _properNames = new Dictionary<string, string>();

            _properNames.Add("capture", ImagePropertiesRes.capture);
            _properNames.Add("decode", ImagePropertiesRes.decode);
            _properNames.Add("time", ImagePropertiesRes.time);
            _properNames.Add("timelimit", ImagePropertiesRes.timelimit);
            _properNames.Add("illum", ImagePropertiesRes.illum);
            _properNames.Add("exposure", ImagePropertiesRes.exposure);
            _properNames.Add("gain", ImagePropertiesRes.gain);
            _properNames.Add("column", ImagePropertiesRes.column);
            _properNames.Add("global", ImagePropertiesRes.global);
            _properNames.Add("dc", ImagePropertiesRes.dc);
            _properNames.Add("agc", ImagePropertiesRes.agc);
            _properNames.Add("maxvalues", ImagePropertiesRes.maxvalues);
            _properNames.Add("minvalues", ImagePropertiesRes.minvalues);
            _properNames.Add("field", ImagePropertiesRes.field);
            _properNames.Add("mid", ImagePropertiesRes.mid);
            _properNames.Add("brightness", ImagePropertiesRes.brightness);
            // "bright" shares the "brightness" label and "qual" shares "quality_percent", so
            // abbreviated tags display the same name; Dictionary.Add throws on a repeated key, so
            // every key here must be unique.
            _properNames.Add("bright", ImagePropertiesRes.brightness);
            _properNames.Add("nextbrightness", ImagePropertiesRes.nextbrightness);
            _properNames.Add("edge", ImagePropertiesRes.edge);
            _properNames.Add("quality_percent", ImagePropertiesRes.quality_percent);
            _properNames.Add("qual", ImagePropertiesRes.quality_percent);
            _properNames.Add("size", ImagePropertiesRes.size);
            _properNames.Add("imagewidth", ImagePropertiesRes.imagewidth);
            _properNames.Add("imageheight", ImagePropertiesRes.imageheight);
            _properNames.Add("imagesize", ImagePropertiesRes.imagesize);
            _properNames.Add("decodetime", ImagePropertiesRes.decodetime);
            _properNames.Add("decodestatus", ImagePropertiesRes.decodestatus);
            _properNames.Add("pixels", ImagePropertiesRes.pixels);
            _properNames.Add("width", ImagePropertiesRes.width);
            _properNames.Add("height", ImagePropertiesRes.height);
            _properNames.Add("linedelta", ImagePropertiesRes.linedelta);
            _properNames.Add("x", ImagePropertiesRes.x);
            _properNames.Add("y", ImagePropertiesRes.y);
            _properNames.Add("resolution", ImagePropertiesRes.resolution);
            _properNames.Add("agcmode", ImagePropertiesRes.agcmode);
            _properNames.Add("percentvalue", ImagePropertiesRes.percentvalue);
            _properNames.Add("lastpercentvalue", ImagePropertiesRes.lastpercentvalue);
            _properNames.Add("exposurevalue", ImagePropertiesRes.exposurevalue);
            _properNames.Add("nextexposurevalue", ImagePropertiesRes.nextexposurevalue);
            _properNames.Add("gainvalue", ImagePropertiesRes.gainvalue);
            _properNames.Add("nextgainvalue", ImagePropertiesRes.nextgainvalue);
            _properNames.Add("illumvalue", ImagePropertiesRes.illumvalue);
            _properNames.Add("nextillumvalue", ImagePropertiesRes.nextillumvalue);
            _properNames.Add("lastdecodetimeout", ImagePropertiesRes.lastdecodetimeout);
            _properNames.Add("lastquality", ImagePropertiesRes.lastquality);
            _properNames.Add("lastbrightness", ImagePropertiesRes.lastbrightness);
            _properNames.Add("agcscalepercent", ImagePropertiesRes.agcscalepercent);
            _properNames.Add("decodetimeout", ImagePropertiesRes.decodetimeout);
            _properNames.Add("breakpoint000", ImagePropertiesRes.breakpoint000);
            _properNames.Add("breakpoint020", ImagePropertiesRes.breakpoint020);
            _properNames.Add("breakpoint040", ImagePropertiesRes.breakpoint040);
            _properNames.Add("breakpoint060", ImagePropertiesRes.breakpoint060);
            _properNames.Add("breakpoint080", ImagePropertiesRes.breakpoint080);
            _properNames.Add("breakpoint100", ImagePropertiesRes.breakpoint100);
            _properNames.Add("region", ImagePropertiesRes.region);
            _properNames.Add("bestfield", ImagePropertiesRes.bestfield);
            _properNames.Add("dwoi", ImagePropertiesRes.dwoi);
            _properNames.Add("illumination", ImagePropertiesRes.illumination);
            _properNames.Add("field0", ImagePropertiesRes.field0);
            _properNames.Add("field1", ImagePropertiesRes.field1);
            _properNames.Add("percent", ImagePropertiesRes.percent);
            _properNames.Add("curve0", ImagePropertiesRes.curve0);
            _properNames.Add("curve1", ImagePropertiesRes.curve1);
            _properNames.Add("curve2", ImagePropertiesRes.curve2);
            _properNames.Add("scene", ImagePropertiesRes.scene);
            _properNames.Add("filename", ImagePropertiesRes.filename);

            // A NaN stored coordinate is reset to 0, and only a strictly positive one is applied,
            // so zero or negative values leave the window at the screen edge.
            Left = 0d;

            if (double.IsNaN(AppSettings.Default.ImagePropertiesLeft)) { AppSettings.Default.ImagePropertiesLeft = 0d; }

            if (AppSettings.Default.ImagePropertiesLeft > 0d)
            {
                Left = AppSettings.Default.ImagePropertiesLeft;
            }

            Top = 0d;

            if (double.IsNaN(AppSettings.Default.ImagePropertiesTop)) { AppSettings.Default.ImagePropertiesTop = 0d; }

            if (AppSettings.Default.ImagePropertiesTop > 0d)
            {
                Top = AppSettings.Default.ImagePropertiesTop;
            }
        }

        public string Annotation
        {
            get { return _annotation; }

            set
            {
                // Null or empty only clears the stored text; the visible tree or text keeps
                // whatever was shown before.
                if (string.IsNullOrEmpty(value))
                {
                    _annotation = string.Empty;
                }
                else
                {
                    _annotation = value;
                    if (_annotation.StartsWith("#"))
                    {
                        // TrimStart removes any mix of leading '#' and spaces, e.g. "#
                        // #`<property>`..." becomes "`<property>`...".
                        _annotation = _annotation.TrimStart('#', ' ');
                    }

                    // Only the prefix is checked here; malformed XML after it makes LoadXml throw,
                    // and that exception reaches the caller of this setter.
                    if (_annotation.StartsWith("<property>"))
                    {
                        LoadAnnotationTree(_annotation);
                        AnnotationTree.Visibility = Visibility.Visible;
                        AnnotationText.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        AnnotationText.Text = _annotation;
                        AnnotationText.Visibility = Visibility.Visible;
                        AnnotationTree.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// No validation; the value only affects the display the next time LoadAnnotationTree runs.
        /// </summary>
        public decimal Length
        {
            get
            {
                return _imageLength;
            }
            set
            {
                _imageLength = value;
            }
        }

        public ImageFormat Compression
        {
            get { return _imageCompression; }
            set
            {
                _imageCompression = value;
            }
        }

        public void LoadAnnotationTree(string annotation)
        {
            // Measured before the clear below, so it records whether an earlier annotation was
            // being shown.
            bool updatingExisting = AnnotationTree.Items.Count > 0;

            ParsedImageProperties.Clear();

            if (AnnotationTree != null)
            {
                AnnotationTree.Items.Clear();
            }
            bool hasImageSize = false;
            // For example, 12.5 gives "12.50"; a zero length gives "0.00", so no size text is
            // built.
            string imageSize = string.Format("{0:n2}", _imageLength);
            // The exact empty block counts as a clear: the tree stays empty, nothing is parsed and
            // no size row is added.
            if (annotation == "<property></property>")
            {
                hasClearedTree = true;
                imageSize = "0.00";
            }
            else
            {
                hasClearedTree = false;
            }
            updatingExisting = updatingExisting && !hasClearedTree;
            if(imageSize != "0.00")
            {
                // Because this overwrites the "size" entry, a `<size>` tag in the XML later shows
                // the size text, e.g. "12.50 KB", instead of its label.
                _properNames["size"] = imageSize + " KB";
                _imageSizeString = "Size: " + _properNames["size"];
                imageSize = _imageSizeString;
                hasImageSize = true;
            }

            // Tabs, carriage returns and '#' become spaces and the ends are trimmed; newlines are
            // kept, and the XML parser tolerates them between elements.
            annotation = annotation.Replace('\r', ' ').Replace('\t', ' ').Replace('#', ' ').Trim(); //added new line, carriage return and comment since they can be printed from an existing annotation
            if (annotation.Length == 0 || (updatingExisting && annotation.Length == 0))
            {
                return;
            }
            
           
            // The prefix is checked again because the cleaning above may have changed the start of
            // the text.
            if (annotation.StartsWith("<property>") && !hasClearedTree)
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(annotation);

                if (AnnotationTree.Items.Count > 0)
                {
                    AnnotationTree.Items.Clear();
                }

                // Iterating the root element enumerates its direct child nodes, one entry per
                // top-level property.
                var rootNode = xmlDoc.SelectSingleNode("/property");

                foreach (XmlNode node in rootNode)
                {
                    List<string> values = new List<string>();
                    // An element with several children produces one string per child; an element
                    // with zero or one child takes the else branch and yields its text.
                    if (node.ChildNodes.Count > 1)
                    {
                        foreach (XmlNode childNode in node.ChildNodes)
                        {
                            string properName = _properNames.ContainsKey(childNode.Name.ToLowerInvariant()) ? _properNames[childNode.Name.ToLowerInvariant()] : childNode.Name;

                            bool hasGrandChildren = false;
                            string grandParentValues = string.Empty;
                            string data = string.Empty;
                            int grandChildValue = 0;

                            // A child with no content, or whose first text is empty, is treated as
                            // attribute-only (such as `<cap name="x"/>`) and rendered through
                            // FormatXmlAttributeHelper.
                            if (childNode.FirstChild == null || (childNode.FirstChild.Value != null && string.IsNullOrEmpty(childNode.FirstChild.Value.ToString())))
                            {
                                // This compares the display name, so only an empty tag spelled
                                // exactly "decodeSettings", which has no mapping, is added by name
                                // alone.
                                if (childNode.FirstChild == null && properName.Equals("decodeSettings"))
                                {
                                    values.Add(properName);
                                }
                                else
                                {
                                    //Childnode has attributes
                                    values.Add(FormatXmlAttributeHelper(properName, childNode));
                                }
                            }
                            else
                            {
                                // A null Value means the first child is an element, so this child
                                // holds nested elements that are flattened into indented lines.
                                if (childNode.FirstChild.Value == null)
                                {
                                    if (childNode.ChildNodes.Count == 0)
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        hasGrandChildren = true;
                                    }
                                    string nodeValues = string.Empty;

                                    foreach (XmlNode grandChild in childNode.ChildNodes)
                                    {
                                        string grandChildName = grandChild.Name;

                                        //If grandChild does not have firstchild, check for and format breakpoints
                                        if (grandChild.FirstChild == null)
                                        {
                                            //Format breakpoints
                                            if (grandChildName.ToLowerInvariant().StartsWith("breakpoint"))
                                            {
                                                // Empty breakpoint elements carry their value in the
                                                // first attribute; it is read as hex, so "1A" shows
                                                // 26 and "20" shows 32, and text that fails stays as
                                                // written. Empty grandchildren with other names
                                                // produce no line.
                                                data = grandChild.Attributes[0].Value;

                                                if (int.TryParse(data, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out grandChildValue)) //Handle value written as hex.
                                                {
                                                    //Handle breakpoint values
                                                    nodeValues += ($"\t{grandChildName}: {grandChildValue}\n");
                                                }
                                                else
                                                {
                                                    nodeValues += ($"\t{grandChildName}: {data}\n");
                                                }
                                            }
                                        }
                                        else //Multiple grand children
                                        {
                                            string multipleGrandChildValues = string.Empty;
                                            bool hasGreatGrandChild = false;
                                            // A grandchild with more than one child is a group:
                                            // each member that parses as hex is listed under the
                                            // group name with two tabs, and a member that fails is
                                            // added at one tab under the group's name instead.
                                            if (grandChild.HasChildNodes && grandChild.ChildNodes.Count > 1)
                                            {
                                                hasGreatGrandChild = true;
                                                foreach (XmlNode greatGrandChild in grandChild)
                                                {
                                                    // An empty great-grandchild gives a null value here.
                                                    data = greatGrandChild.FirstChild?.Value;

                                                    if (int.TryParse(data, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out grandChildValue)) //Handle value written as hex.
                                                    {
                                                        multipleGrandChildValues += $"\t\t{greatGrandChild.Name}: {grandChildValue}\n";
                                                    }
                                                    else
                                                    {
                                                        nodeValues += ($"\t{grandChildName}: {data}\n");
                                                    }
                                                }
                                                // The blank line separates one group from the next
                                                // in the displayed text.
                                                multipleGrandChildValues += "\n";
                                            }

                                            if (hasGreatGrandChild)
                                            {
                                                nodeValues += "\t" + grandChildName + "\n " + multipleGrandChildValues;
                                            }
                                            else
                                            {
                                                // A grandchild with a single child gives one line,
                                                // e.g. `<x>10</x>` is read as hex and shown as "x:
                                                // 16".
                                                string data2 = grandChild.FirstChild.Value; //setting to data2 to avoid bug with hex checking on a new query
                                                if (int.TryParse(data2, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out grandChildValue)) //Handle value written as hex.
                                                {
                                                    nodeValues += ($"\t{grandChildName}: {grandChildValue}\n");
                                                }
                                                else
                                                {
                                                    nodeValues += ($"\t{grandChildName}: {data2}\n");
                                                }
                                            }
                                        }
                                    }
                                    // All flattened lines of this child join one string that
                                    // becomes a single entry in values.
                                    grandParentValues += nodeValues;
                                }
                                if (hasGrandChildren)
                                {
                                    // The entry is the display name on its own line, followed by
                                    // the tab-indented lines built above.
                                    values.Add(properName += $"\n{grandParentValues}");
                                    continue;
                                }
                                else if (childNode.FirstChild.Value != null)
                                {
                                    // A plain text child gives "Name: value", with hex text
                                    // converted, e.g. "1F" shows 31 while "7.0" fails the parse
                                    // and stays "7.0".
                                    string data2 = childNode.FirstChild.Value;
                                    if (int.TryParse(data2, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out grandChildValue))
                                    {
                                        values.Add($"{properName}: {grandChildValue}"); //Handle value is hex
                                    }
                                    else
                                    {
                                        values.Add($"{properName}: {data2}");
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // An empty node, or one whose only child is an element, gives an empty value.
                        values.Add(node.FirstChild?.Value ?? string.Empty);
                    }
                    // Key for ParsedImageProperties, which may gain attribute text below.
                    string formattedNodeName = _properNames.ContainsKey(node.Name.ToLowerInvariant()) ? _properNames[node.Name.ToLowerInvariant()] : node.Name;
                    // If the element has attributes anywhere inside it, or its name is already a
                    // key, the first attribute text is appended to tell entries apart; names
                    // containing "Curve" are kept plain, and any exception drops the whole
                    // element.
                    if (node.OuterXml.Contains("=\"") || ParsedImageProperties.ContainsKey(formattedNodeName))
                    {
                        try
                        {
                            if(!formattedNodeName.Contains("Curve"))
                            {
                                formattedNodeName = FormatXmlAttributeHelper(formattedNodeName, node);
                            }
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                       
                    }
                    // A single value is converted from hex to decimal, e.g. "100" becomes "256";
                    // image width and height are stored exactly as written.
                    if (values.Count.Equals(1))
                    {
                        string value = values.FirstOrDefault();
                        if (formattedNodeName == ImagePropertiesRes.imagewidth || formattedNodeName == ImagePropertiesRes.imageheight)
                        {
                            ParsedImageProperties.Add(formattedNodeName, values);
                            continue;
                        }
                        else
                        {
                            int intValue = 0;
                            if (int.TryParse(value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out intValue))
                            {
                                values[0] = intValue.ToString();
                            }
                        }
                        
                    }

                    // Dictionary.Add throws if the final key is already present.
                    ParsedImageProperties.Add(formattedNodeName, values);
                }
                // Set the TreeView Nodes.
                AddNode(rootNode, null);

                // The size row always comes last; without a size in this load it falls back to the
                // static text from an earlier load on any instance, which may be empty.
                TreeViewItem newItem = new TreeViewItem();
                newItem.Header = hasImageSize ? imageSize : _imageSizeString;
                AnnotationTree.Items.Add(newItem);
            }
        }

        /// <summary>
        /// Format XmlAttributes: 
        /// Ex: <channel><cap name="Matrix 1500 C"/></channel><width>1280</width><height>1024</height><resolution>7.0</resolution></capture>
        /// The code below selects the "Matrix 1500 C" attribute and formats it: channel Matrix 1500 C
        /// </summary>
        /// <param name="properNodeName"></param>
        /// <param name="node"></param>
        private string FormatXmlAttributeHelper(string properNodeName, XmlNode node)
        {
            //Handle Cap nodes
            string[] attribute = node.OuterXml.Split(' ');

            // OuterXml is split on spaces, so token 1 is the first attribute up to the first '>',
            // e.g. `<gain mode="auto">5</gain>` gives `mode="auto"`, then `mode auto`. A value
            // containing a space is cut at that space.
            string capOrChannelVal;

            if (attribute.Count() > 1)
            {
                capOrChannelVal = attribute[1].Split('>').First().Replace("\"", "");
            }
            else
            {
                // With no space in the markup there is no attribute, so the opening tag is used,
                // e.g. "`<gain>`5`</gain>`" gives "`<gain`".
                capOrChannelVal = attribute[0].Split('>').First().Replace("\"", "");
            }
           
            // Tokens containing "value" keep their '=', e.g. value="3" stays "value=3"; all others
            // turn '=' into a space.
            if (!capOrChannelVal.Contains("value"))
            {
                capOrChannelVal = capOrChannelVal.Replace("=", " ");
            }
            // The result is the given name, a space, then the attribute text.
            properNodeName = properNodeName + " " + capOrChannelVal;
            return properNodeName;
        }

        /// <summary>
        /// Walks the XML depth-first and adds a TreeViewItem only for nodes that have children.
        /// Text nodes are folded into their parent's header, and empty elements are skipped. A null
        /// treeNode means the item goes at the top level of AnnotationTree.
        /// </summary>
        public void AddNode(XmlNode node, TreeViewItem treeNode)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.HasChildNodes)
                {
                    TreeViewItem newItem = new TreeViewItem();
                    // GetTreeNodeText runs twice per node; its write to ImageNameAndData is
                    // guarded by ContainsKey, so the repeat adds nothing.
                    if (GetTreeNodeText(childNode) != string.Empty)
                    {
                        newItem.Header = GetTreeNodeText(childNode);
                    }
                    else
                    {
                        newItem.Header = childNode.Name;
                    }

                    if (treeNode == null)
                    {
                        AnnotationTree.Items.Add(newItem);
                    }
                    else
                    {
                        treeNode.Items.Add(newItem);
                    }

                    if (childNode.HasChildNodes)
                    {
                        AddNode(childNode, newItem);
                    }
                    // Every item is expanded, so the whole annotation is visible without clicking.
                    newItem.IsExpanded = true;
                }
            }
        }

        #endregion Public Constructors

        #region Private Methods

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // These are the values the constructor reads back the next time a window is created.
            AppSettings.Default.ImagePropertiesLeft = Left;
            AppSettings.Default.ImagePropertiesTop = Top;

            AppSettings.Default.Save(); //save values
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Hides the window rather than closing it, so the instance, its dictionaries and its
            // tree stay available for the next annotation.
            this.Visibility = Visibility.Collapsed;
        }

        private string GetTreeNodeText(XmlNode xmlNode)
        {
            StringBuilder textBuilder = new StringBuilder();
            // Tags without a mapping return empty text, which makes AddNode use the raw tag name
            // as the header.
            string tagValue = _properNames.ContainsKey(xmlNode.Name.ToLowerInvariant()) ? "" : xmlNode.Name.ToLowerInvariant(); //remove 'beam' from treeview
            if (tagValue != string.Empty)
            {
                return string.Empty;
            }

            textBuilder.Append(_properNames.ContainsKey(xmlNode.Name.ToLowerInvariant()) ? _properNames[xmlNode.Name.ToLowerInvariant()] : xmlNode.InnerText);

            // The first attribute value follows the label, so `<field id="2">` is shown as its
            // label followed by " 2".
            if (xmlNode.Attributes.Count > 0)
            {
                textBuilder.Append(" ");
                textBuilder.Append(xmlNode.Attributes[0].Value);
            }
            textBuilder.Append(": ");
           
            // InnerText includes all descendant text, so for a parent element the children's texts
            // are joined before parsing. On success the decimal value is appended, e.g.
            // `<gain>1F</gain>` shows "label: 31"; otherwise the header ends in ": ".
            try
            {
                // convert from hex 
                if(int.TryParse(xmlNode.InnerText,NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out int number))
                {
               
                    textBuilder.Append(Convert.ToInt32(xmlNode.InnerText, 16));
                    // Spaces are removed and the text is split on ':', so index 1 is the decimal
                    // number recorded for this tag.
                    var property = textBuilder.ToString().Replace(" ", "").Split(':');

                    if (!ImageNameAndData.ContainsKey(xmlNode.Name.ToLowerInvariant()))
                    {
                        ImageNameAndData.Add(xmlNode.Name.ToLowerInvariant(), property[1]);
                    }
                }
            }
            catch (FormatException)
            {
                // need to do nothing, for if the value is not a integer
            }
          
            return textBuilder.ToString();
        }

        private bool IsGrandparentNode(XmlNode xmlNode)
        {
            // Returns true as soon as any direct child has children of its own; a leaf or empty
            // element gives false.
            foreach (var node in xmlNode.ChildNodes)
            {
                //If there are more child nodes in child node, then this is the grandparent
                if (((XmlNode)node).ChildNodes.Count > 0)
                { return true; }
            }
            return false;
        }

        #endregion Private Methods
    }
}
