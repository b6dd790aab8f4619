/*
 * Shows an image's annotation in a WPF window, either as plain text or, when it is XML rooted at a
 * property element, as an expanded tree. Length has to be set before Annotation, because the
 * Annotation setter builds the tree at once and reads the length then to form the size item added
 * at the end of the tree. LoadAnnotationTree parses the XML and AddNode walks it recursively,
 * calling GetTreeNodeText for each label and IsGrandparentNode to decide whether a value suffix
 * belongs. The window's position is restored from AppSettings on construction and written back on
 * closing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Xml.XPath;
using ResourceLibrary;
using ResourceLibrary.Brand.Properties;

namespace Bravilio.Mvvm.Domain;

/// <summary>
/// Interaction logic for ImageProperties.xaml
/// </summary>
public partial class ImageDomainProperties : Window
{
    /// <summary>
    /// Maps lowercase element names to display labels; the only entry this class writes is "size",
    /// so GetTreeNodeText labels only elements named size in any case and returns empty for all
    /// others.
    /// </summary>
    private Dictionary<string, string> _properNames;
    /// <summary>
    /// Static, so it keeps the last size label across all window instances; LoadAnnotationTree
    /// falls back to it when the current length formats as "0.00".
    /// </summary>
    private static string _imageSizeString = string.Empty;
    private decimal _imageLength;
    /// <summary>
    /// Static as well, so setting Compression on one window changes the value every instance reads.
    /// </summary>
    private static ImageFormat _imageCompression = ImageFormat.Jpg;
    private string _annotation;

    public ImageDomainProperties()
    {
        InitializeComponent();
        _properNames = new Dictionary<string, string>();
        // Saved positions that are NaN are reset to 0 in settings, and only positive saved values
        // are applied, so a saved 0 or negative position leaves the window at 0.
        Left = 0;
        if (Double.IsNaN(AppSettings.Default.ImagePropertiesLeft))
            AppSettings.Default.ImagePropertiesLeft = 0;
        if (AppSettings.Default.ImagePropertiesLeft > 0) Left = AppSettings.Default.ImagePropertiesLeft;
        Top = 0;
        if (Double.IsNaN(AppSettings.Default.ImagePropertiesTop))
            AppSettings.Default.ImagePropertiesTop = 0;
        if (AppSettings.Default.ImagePropertiesTop > 0) Top = AppSettings.Default.ImagePropertiesTop;
    }

    public string Annotation
    {
        get { return _annotation; }
        set
        {
            _annotation = value;
            // A value beginning with "<property>" is parsed as XML and shown as a tree; anything
            // else is shown as text. The value must not be null, since StartsWith is called on it.
            if (_annotation.StartsWith("<property>"))
            {
                LoadAnnotationTree(_annotation);
                AnnotationTree.Visibility = Visibility.Visible;
                AnnotationText.Visibility = Visibility.Hidden;
            }
            else
            {
                AnnotationText.Text = _annotation;
                AnnotationText.Visibility = Visibility.Visible;
                AnnotationTree.Visibility = Visibility.Hidden;
            }
        }
    }

    public decimal Length
    {
        get { return _imageLength; }
        set { _imageLength = value; }
    }

    public ImageFormat Compression
    {
        get { return _imageCompression; }
        set { _imageCompression = value; }
    }

    public void LoadAnnotationTree(String annotation)
    {
        TreeViewItem anno = new TreeViewItem();

        AnnotationTree.Items.Clear();
        bool found = false;
        // "{0:n2}" formats with the current culture and two decimals, e.g. 12.5 becomes "12.50"
        // and the label "Size: 12.50 KB"; only the exact string "0.00" counts as no size.
        String size = string.Format("{0:n2}", _imageLength);

        if (size != "0.00")
        {
            _properNames["size"] = size + " KB";
            _imageSizeString = "Size: " + _properNames["size"];
            size = _imageSizeString;
            found = true;
        }

        // remove any extraneous junk before dealing with the annotation.
        annotation = annotation.Replace('\r', ' ').Replace('\t', ' ').Replace('#', ' ').Trim();
        // LoadXml throws XmlException on malformed text, and nothing here catches it.
        XmlDocument propertyDoc = new XmlDocument();
        propertyDoc.LoadXml(annotation);
        var node = propertyDoc.SelectSingleNode("/property");
        AddNode(node, null);
        // The size item is added after all annotation nodes, so it ends up last in the tree; its
        // header is empty if no window has ever had a nonzero length.
        anno.Header = found ? size : _imageSizeString;
        AnnotationTree.Items.Add(anno);
    }

    /// <summary>
    /// Adds one tree item per XML child of any node type, with treeNode null meaning the tree root;
    /// each item is expanded only after its subtree is built.
    /// </summary>
    public void AddNode(XmlNode node, TreeViewItem treeNode)
    {
        foreach (XmlNode childNode in node.ChildNodes)
        {
            TreeViewItem newChild = new TreeViewItem();
            // Since GetTreeNodeText returns empty for names missing from _properNames, most items
            // fall back to the node name, such as "#text" for a text node.
            if (GetTreeNodeText(childNode) != string.Empty)
                newChild.Header = GetTreeNodeText(childNode);
            else
                newChild.Header = childNode.Name;

            if (treeNode == null)
                AnnotationTree.Items.Add(newChild);
            else
                treeNode.Items.Add(newChild);

            if (childNode.HasChildNodes)
                AddNode(childNode, newChild); //recursive call with the newly created node.

            newChild.IsExpanded = true;
        }
    }

    private void Window_Closing(object sender, CancelEventArgs e)
    {
        // The position is saved here so the constructor can restore it for the next window.
        AppSettings.Default.ImagePropertiesLeft = this.Left;
        AppSettings.Default.ImagePropertiesTop = this.Top;
        AppSettings.Default.Save();
    }

    private void OkButton_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private string GetTreeNodeText(XmlNode xmlNode)
    {
        StringBuilder nodeLabel = new StringBuilder();
        // Returns empty unless the lowercased name is a key of _properNames; with "size" mapped,
        // an element "Size" continues while "width" returns empty.
        if ((_properNames.ContainsKey(xmlNode.Name.ToLowerInvariant())
                ? ""
                : xmlNode.Name.ToLowerInvariant()) != string.Empty)
            return string.Empty;
        nodeLabel.Append(_properNames.ContainsKey(xmlNode.Name.ToLowerInvariant())
            ? _properNames[xmlNode.Name.ToLowerInvariant()]
            : xmlNode.InnerText);
        // Only the first attribute's value is appended, after a space.
        if (xmlNode.Attributes.Count > 0)
        {
            nodeLabel.Append(" ");
            nodeLabel.Append(xmlNode.Attributes[0].Value);
        }

        // A node whose children have no children of their own, such as an element holding only
        // text, counts as a leaf and gets the ": " suffix.
        if (!IsGrandparentNode(xmlNode))
        {
            // for leaf-level nodes, append the ": " and the value if it parses as hex
            nodeLabel.Append(": ");
            try
            {
                int i;
                // Only text that parses as a 32-bit hex number is appended, as decimal: "1F"
                // appends "31", while "12.5" or "0x1F" append nothing and the label ends in ": ".
                if (Int32.TryParse(xmlNode.InnerText, System.Globalization.NumberStyles.AllowHexSpecifier,
                        System.Globalization.CultureInfo.InvariantCulture, out i))
                {
                    nodeLabel.Append((Int64)IntPtr.Parse(xmlNode.InnerText, System.Globalization.NumberStyles.HexNumber));
                }
            }
            catch (FormatException)
            {
            }
        }

        return nodeLabel.ToString();
    }

    /// <summary>
    /// True when any child has children of its own; e.g. &lt;a&gt;&lt;b&gt;5&lt;/b&gt;&lt;/a&gt; is
    /// a grandparent, while &lt;b&gt;5&lt;/b&gt; is not.
    /// </summary>
    private bool IsGrandparentNode(XmlNode xmlNode)
    {
        foreach (var v in xmlNode.ChildNodes)
        {
            if (((XmlNode)v).ChildNodes.Count > 0)
                return true;
        }

        return false;
    }
}
