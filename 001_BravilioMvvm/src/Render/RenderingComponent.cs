using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Configuration;
using System.IO;
using System.Web.UI.WebControls;
using Bravilio.Mvvm.Domain;

namespace Bravilio.Mvvm.Render
{
    /// <summary>
    /// Specifies a custom rendering process for a component.
    /// </summary>
    public class RenderingComponent : IComponent
    {
        /// <summary>
        /// Handle used to render the component.
        /// </summary>
        private RenderHandle _renderHandle;

        /// <summary>
        /// Render fragment built for this component.
        /// </summary>
        private readonly RenderFragment _componentRenderFragment;

        /// <summary>
        /// Gets or sets the content to be rendered as the component's child content.
        /// </summary>
        public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// Configuration backed by a file.
        /// </summary>
        private System.Configuration.Configuration configurationOnFile;

        /// <summary>
        /// Whether a render has already been queued.
        /// </summary>
        private bool _RenderEventQueued;

        /// <summary>
        /// A sequence of method calls used to build a render tree.
        /// </summary>
        private RenderTreeBuilder _builder = new RenderTreeBuilder();

        /// <summary>
        /// Trivial constructor
        /// </summary>
        public RenderingComponent()
        {
            _RenderEventQueued = false;
            // ChildContent is still null during construction, so the built tree holds no content
            // node.
            _componentRenderFragment = BuildRenderTree(_builder);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="currentConfiguration"></param>
        public RenderingComponent(System.Configuration.Configuration currentConfiguration) : this()
        {
            // Only a component with no fragment to render is marked as queued, so that
            // SetParametersAsync applies its parameters without rendering; otherwise the first
            // SetParametersAsync renders.
            if (_componentRenderFragment == null)
            {
                _RenderEventQueued = true;
            }
            // Only a configuration saved to a file is kept; otherwise the field stays null.
            if (currentConfiguration != null && currentConfiguration.HasFile)
            {
                this.configurationOnFile = currentConfiguration;
            }
        }

        /// <summary>
        /// Links the dynamic renderer implementation
        /// </summary>
        public void Attach(RenderHandle renderHandle)
        {
            // Must be called before SetParametersAsync whenever no render is queued, since that
            // path renders through this handle.
            this._renderHandle = renderHandle;
        }

        /// <summary>
        /// Set the parameter task
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public Task SetParametersAsync(ParameterView parameters)
        {
            // Parameters are applied before the queued check so any render below sees them.
            parameters.SetParameterProperties(this);

            // no notification queued, assign task
            if (!_RenderEventQueued)
            {
                // Set before rendering so only the first call renders; nothing shown clears the
                // flag again.
                _RenderEventQueued = true;
                _renderHandle.Render(_componentRenderFragment);
            }

            // Completes synchronously; the render is not awaited.
            return Task.CompletedTask;
        }

        /// <summary>
        /// build the render tree from the root top.
        /// </summary>
        /// <param name="builder"></param>
        /// <returns></returns>
        protected RenderFragment BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers 0, 1 and 2 give each builder call a fixed position in the tree.
            builder.OpenElement(0, "Configuration");
            builder.AddAttribute(1, "ConfigurationVM", "ConfigurationViewModel");

            // Content is added only when ChildContent is set; otherwise the element closes empty.
            if (ChildContent != null)
            {
                builder.AddContent(2, ChildContent);
            }

            builder.CloseElement();

            // The builder itself is the fragment, so this is never null.
            return builder.GetRenderFragment();
        }

    }

    /// <summary>
    /// Helps build a render tree using a set of builder method calls.
    /// </summary>
    public class RenderTreeBuilder : RenderFragment
    {
        // static singleton objects
        static readonly object locket = new object();

        /// <summary>
        /// Namespace for the rdf prefix and for the about and resource attributes.
        /// </summary>
        const string RDF = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";

        /// <summary>
        /// Shared by all builders: element name mapped to link text, filled by OpenElement and read
        /// by CreateNewerRDF.
        /// </summary>
        static Hashtable resources;

        static System.Web.UI.WebControls.TreeView treeView;

        /// <summary>
        /// Shared writer; while it is null, OpenElement and CloseElement do nothing.
        /// </summary>
        static System.Xml.XmlTextWriter writer;

        /// <summary>
        /// Current tree depth. OpenElement adds nodes only when the requested position is at or
        /// beyond it.
        /// </summary>
        static int indentationLevel;

        static int previousfile;

        static System.Xml.XmlElement openElement;

        static RenderTreeBuilder()
        {
            indentationLevel = 0;
            previousfile = 1;
            resources = new Hashtable();
        }

        /// <summary>
        /// Writes the collected resources to an RDF file.
        /// </summary>
        static void CreateNewerRDF()
        {
            // One writer at a time for the shared file and the static writer field.
            lock (locket)
            {
                try
                {
                    // Same file name in the user's documents folder on every call.
                    string filePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + System.IO.Path.DirectorySeparatorChar + "TextWriterRDF.xml";

                    // OpenOrCreate reuses an existing file; writing starts from its beginning.
                    using (var recursiveFileStream = new FileStream(filePath, FileMode.OpenOrCreate))
                    {

                        recursiveFileStream.Seek(0, SeekOrigin.Begin);
                        // A stream that cannot be written ends the call with nothing written.
                        if (!recursiveFileStream.CanWrite)
                        {
                            recursiveFileStream.Close();
                            return;
                        }

                        // Kept in the static field so CloseElement writes into the same document.
                        writer = new System.Xml.XmlTextWriter(recursiveFileStream, System.Text.Encoding.ASCII);

                        writer.Formatting = System.Xml.Formatting.Indented;

                        writer.Indentation = 1;
                        writer.IndentChar = '\t';
                        writer.WriteStartDocument(true);
                        writer.WriteStartElement("rdf", "RDF", RDF);

                        writer.WriteAttributeString("xmlns", "http://purl.org.rss/1.0");

                        writer.WriteStartElement("channel");

                        writer.WriteAttributeString("about", RDF, "http://www.contoso-devices.example");
                        writer.WriteElementString("title", "Contoso Devices Cortex Tools 3");
                        writer.WriteElementString("link", "http://www.contoso-devices.example");
                        writer.WriteElementString("description", "The Utility application Cortex Tools 3 for Contoso Devices Readers");

                        /* sequence of stl lists required */
                        writer.WriteStartElement("items");

                        // The channel lists every resource value as an rdf:li inside rdf:Seq. An
                        // empty table gives an empty sequence.
                        writer.WriteStartElement("Seq", RDF);/* items loop */
                        foreach (String childElement in resources.Values)/* items loop of my resources */
                        {
                            writer.WriteStartElement("li", RDF);
                            writer.WriteAttributeString("resource", RDF, childElement);
                            writer.WriteEndElement();/* end li element */
                        }
                        writer.WriteEndElement(); /* end of items loop */
                        writer.WriteEndElement(); /* end of items element */

                        writer.WriteEndElement(); /* end of channel element */

                        /* loop */
                        foreach (String elementName in resources.Keys)
                        {
                            string linkValue = (string)resources[elementName];
                            // An empty link, or one equal to its own name, falls back to the
                            // channel link.
                            if (String.IsNullOrEmpty(linkValue) || elementName == linkValue)
                            {
                                linkValue = "http://www.contoso-devices.example";
                            }

                            writer.WriteStartElement("item");

                            writer.WriteAttributeString("about", RDF, linkValue);

                            writer.WriteElementString("link", linkValue);
                            writer.WriteElementString("title", elementName);
                            writer.WriteEndElement();
                        }/* end loop */
                        // Closes the rdf:RDF root.
                        writer.WriteEndElement();

                        writer.WriteEndDocument();

                        // Writer before stream, so buffered XML reaches the file before the stream
                        // is flushed.
                        writer.Flush();

                        recursiveFileStream.Flush();
                        recursiveFileStream.Close();
                    }

                    // Still inside the lock, so the next writer waits at least half a second.
                    System.Threading.Thread.Sleep(500);
                }
                catch (System.Exception e)
                {
                    System.Console.WriteLine(e);
                    // Logged to the console, then rethrown with its original stack.
                    throw;
                }
            }/* end lock */
        }

        /// <summary>
        /// Records a resource for the element and places tree nodes for it. A position below the
        /// current depth only records the resource.
        /// </summary>
        internal void OpenElement(int nestingPosition, string elementNestingName, string originalValue = "")
        {
            if (writer == null)
                return;

            // Link text falls back to the element name. Hashtable.Add throws on a name already
            // recorded.
            string elementType = (originalValue.Length > 0 ? originalValue : elementNestingName);

            // add to member collection
            resources.Add(elementNestingName, elementType);

            // At the current depth, attach under the root node at that index if one exists;
            // otherwise add a new root node. Then go one level deeper.
            if (nestingPosition == indentationLevel)
            {
                TreeNode childElement = new TreeNode();

                // A non-empty original value first adds its own root node, which can make the
                // index check below succeed.
                if (originalValue != string.Empty)
                    treeView.Nodes.Add(new TreeNode(originalValue));

                bool isChildElement = false;
                if (treeView.Nodes.Count > nestingPosition)
                {
                    childElement = treeView.Nodes[indentationLevel];
                    isChildElement = true;
                }

                TreeNode node = new TreeNode("elementNestingName");
                if (childElement != null && isChildElement)// sub node
                {
                    childElement.ChildNodes.Add(node);
                }
                else //parent node
                {
                    treeView.Nodes.Add(node);
                }
                indentationLevel++;
            }
            else if (indentationLevel < nestingPosition)
            {
                // Deeper than the current depth: pad root nodes up to nestingPosition, then
                // recurse at the new depth using the last root's value as the name. Example: one
                // root, position 3, name "A" adds "ParentOfA" and "ParentOfParentOfA", then
                // recurses with "ParentOfParentOfA" and original value "A".
                indentationLevel++;
                int nodeOffset = treeView.Nodes.Count;
                string nodeAddParent = "ParentOf" + elementNestingName;
                while (nodeOffset < nestingPosition)
                {
                    treeView.Nodes.Add(new TreeNode(nodeAddParent));
                    nodeOffset = treeView.Nodes.Count;
                    nodeAddParent = "ParentOf" + nodeAddParent;
                }
                OpenElement(indentationLevel, treeView.Nodes[nodeOffset - 1].Value, elementNestingName);
            }
        }

        /// <summary>
        /// Appends a key/value pair to the current element.
        /// </summary>
        /// <param name="attributePosition">position</param>
        /// <param name="nameOfElement">attribute</param>
        /// <param name="valueOfAttribute">value</param>
        public void AddAttribute(int attributePosition, string nameOfElement, string valueOfAttribute)
        {
        }

        /// <summary>
        /// Appends content to the render tree.
        /// </summary>
        /// <param name="position">The position in the render tree at which to add the content.</param>
        /// <param name="childContent">childContent, the content to append.</param>
        public void AddContent(int position, RenderFragment childContent)
        {
        }

        /// <summary>
        /// Level to the current element.
        /// </summary>
        /// <param name="child">the child render element or fragment level</param>
        internal void Render(RenderFragment child)
        {
        }

        /// <summary>
        /// Closes the current element.
        /// </summary>
        internal void CloseElement()
        {
            // Does nothing until CreateNewerRDF has set the writer.
            if (writer == null)
                return;
            // The end tag is written only while the underlying stream is still writable.
            if (writer.BaseStream.CanWrite)
            {
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// The builder is its own render fragment.
        /// </summary>
        public RenderFragment GetRenderFragment()
        {
            return this;
        }

    }
}
