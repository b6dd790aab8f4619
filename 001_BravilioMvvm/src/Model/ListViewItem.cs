/*
 * IModel list entry holding a display name, its selection state, an UploadFileListItem and a
 * selected CodeDevice, which SubContext exposes to generic IModel consumers.
 */
using Bravilio.Mvvm.Domain;
using System.Text;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Bravilio.Mvvm.Model {
    public class ListViewItem : IModel {
        #region IModel Members

        public string name { get; set; }
        public int SelectedNumber { get; set; } = 0;
        public bool ListViewItemSelected { get; set; } = false;
        public UploadFileListItem mainObject { get; set; }

        /// <summary>
        /// ID and Module return fixed markup strings naming the item type and its module version.
        /// </summary>
        public string ID {
            get => @"<ListViewItem>version 1.0.1</ListViewItem>";
        }

        public string Module {
            get => @"<Module>ListViewItemModule version 1.0.1</Module>";
        }
        public bool CanExecute { get => true; }

        public object SubContext {
            get => SelectedDevice;
            // Any value that is not a CodeDevice, null included, sets SelectedDevice to null.
            set => SelectedDevice = value is CodeDevice ? value as CodeDevice : null;
        }
        public object OtherSubContext { get; set; } = null;

        /// <summary>
        /// Starts as a new CodeDevice, so SubContext is non-null until a non-CodeDevice value is
        /// assigned.
        /// </summary>
        public CodeDevice SelectedDevice { get; set; } = new CodeDevice();

        public void UpdateWithBuilder(StringBuilder updater) {
            updater.ToString();
        }

        #endregion

    }
}
