/*
 * Keeps a status label for a file-browsing operation. UpdateWithBuilder turns that label into a
 * status sentence and wraps it in an XML-style element in DocumentXaml. SubContext is backed by a
 * static field, so setting it through any instance changes it for all instances.
 */
using System;
using System.Text;
using System.Windows;

namespace Bravilio.Mvvm.Domain
{
    internal class ModelFileBrowsingOperation : BasicModel, IModel
    {
        private static object subContext = new object();
        private Window referenceForTaskDialog;
        private IDevice defDevice;
        private IDevice olderDevice;

        public override object SubContext
        {
            get
            {
                return subContext;
            }
            set
            {
                subContext = value;
            }
        }

        private String myBuild = string.Empty;
        private Action operationFailed = OnFailedOperation;

        public ModelFileBrowsingOperation(IDevice device, Window referenceForTask)
        {
            // A null device puts a placeholder reader into the shared SubContext. defDevice is
            // assigned only from a non-null device, so Device returns null when none is passed.
            if (device == null)
            {
                SubContext = new ReaderDevice(DeviceType.Reader, "0000000001");
            }
            else
            {
                olderDevice = device;
                defDevice = device;
            }
            referenceForTaskDialog = referenceForTask;
            // The label stays "Ready" until the first UpdateWithBuilder call replaces it.
            AppStateLabel = "Ready";
        }

        public IDevice Device { get { return defDevice; } }

        public static void OnFailedOperation() { }

        public String AppStateLabel { get; set; }

        public override void UpdateWithBuilder(StringBuilder updater)
        {
            // An empty builder gives the default browsing text; otherwise the builder's text
            // becomes the label as given. Both paths then rebuild myBuild and DocumentXaml, so
            // those two always reflect the latest label.
            if (updater.Length.Equals(0))
            {
                AppStateLabel = "browsing file of current 82X Reader";
            }
            else
            {
                AppStateLabel = updater.ToString();
            }

            myBuild = "Model " + ID + " : Version : File Browsing 82X Reader Operation 1.1 currently " + AppStateLabel;

            DocumentXaml = "<ModelFileBrowsingOperation>" + myBuild + "</ModelFileBrowsingOperation>";
        }

        /// <summary>
        /// This reads the label at call time, so the result follows the most recent update.
        /// </summary>
        public override String ToString()
        {
            return "Model File Browsing Operation and currently " + AppStateLabel;
        }
    }
}
