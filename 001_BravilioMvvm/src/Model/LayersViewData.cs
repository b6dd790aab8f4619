using System;
using System.Linq;
using System.Text;
using Bravilio.Mvvm.Domain;

namespace Bravilio.Mvvm.Model
{
    /// <summary>
    /// View data source internal class
    /// </summary>
    internal class LayersViewData
    {
        /// <summary>
        /// Text box holding the layer names
        /// </summary>
        internal System.Web.UI.WebControls.TextBox ViewStack = new System.Web.UI.WebControls.TextBox();

        /// <summary>
        /// Member builder stream string canvas
        /// </summary>
        System.Text.StringBuilder layersNames = new System.Text.StringBuilder();

        /// <summary>
        /// Gets the default layering item text
        /// </summary>
        String DefaultLayerText = "Default";

        /// <summary>
        /// Constructor
        /// </summary>
        public LayersViewData()
        {
            // Starts with the default text, so IsLoaded is true right after construction.
            this.layersNames.Append(DefaultLayerText);
            this.ViewStack.Text = layersNames.ToString();
        }

        /// <summary>
        /// Close
        /// </summary>
        public void Close()
        {
        }

        /// <summary>
        /// Show
        /// </summary>
        public void Show()
        {
        }

        /// <summary>
        /// Add Text Input
        /// </summary>
        /// <param name="text">The text item as string</param>
        public void AddText(string text)
        {
            // Appended with no separator: adding "A" after "Default" gives "DefaultA".
            this.layersNames.Append(text);
            this.ViewStack.Text = layersNames.ToString();
        }

        /// <summary>
        /// Gets or sets the Data Context
        /// </summary>
        public object DataContext { get; set; }

        /// <summary>
        /// Gets whether any layer text is loaded
        /// </summary>
        public bool IsLoaded
        {
            get
            {
                bool isLoaded = false;

                // Reads the text box rather than the builder, so text set directly on ViewStack
                // also counts.
                if (!String.IsNullOrEmpty(this.ViewStack.Text))
                    isLoaded = true;

                return isLoaded;
            }
        }
    }
}
