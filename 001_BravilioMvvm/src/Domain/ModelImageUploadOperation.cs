/*
 * Models an image upload: it holds a device, an image file format, a window and a status callback,
 * and tracks progress in a nested UpdateStatusProgress object. ReportProgress stores a percentage
 * there and asks it to call the callback, which fires only when the given file's buffer holds more
 * than 1000 bytes. UpdateWithBuilder sets AppStateLabel and rebuilds DocumentXaml from it, while
 * ToString reports only the label. A device can also come from the static SubContext value, which
 * all instances share.
 */
using System;
using System.Text;
using System.Windows;
using Bravilio.Mvvm.Domain;

namespace Bravilio.Mvvm.Domain
{
    public class ModelImageUploadOperation : BasicModel, IModel
    {
        /// <summary>
        /// Static: every instance reads and writes this through SubContext, and both constructors
        /// look here for a device.
        /// </summary>
        private static object subContext = new object();

        /// <summary>
        /// Progress state for one upload plus the callback that reports it; UpdateGUIProgress is
        /// the only member that calls the callback.
        /// </summary>
        public class UpdateStatusProgress
        {
            private decimal progress;
            private int numberOfTotalSteps = 1;
            private Visibility visibility;
            private string statusMessage = string.Empty;
            private StatusUpdateSpecialUpload updateGUIMethod;
            private IImageFormatFile currentImageFileFormat;

            public UpdateStatusProgress(StatusUpdateSpecialUpload updateMethod, IImageFormatFile format)
            {
                this.progress = 0;
                this.visibility = Visibility.Hidden;
                this.updateGUIMethod = updateMethod;
                this.statusMessage = string.Empty;
                // Starts at 0 steps, overriding the field's initial 1; the outer constructors then
                // set 100.
                this.numberOfTotalSteps = 0;
                this.currentImageFileFormat = format;
            }

            public UpdateStatusProgress()
            {
                this.progress = 0;
                this.visibility = Visibility.Hidden;
                this.updateGUIMethod = null;
                this.statusMessage = string.Empty;
                this.numberOfTotalSteps = 0;
                // Creating an ImageFormatFile here also creates its application data folder if it
                // is missing.
                this.currentImageFileFormat = new ImageFormatFile();
            }

            public string CurrentStatus
            {
                get
                {
                    return this.statusMessage;
                }

                set
                {
                    this.statusMessage = value;
                }
            }

            public int NumberOfSteps
            {
                get
                {
                    return this.numberOfTotalSteps;
                }

                set
                {
                    this.numberOfTotalSteps = value;
                }
            }

            public decimal Progress
            {
                get
                {
                    return this.progress;
                }

                set
                {
                    this.progress = value;
                }
            }

            public Visibility Visibility
            {
                get
                {
                    return this.visibility;
                }

                set
                {
                    this.visibility = value;
                }
            }

            /// <param name="progress">progress so far in a raw count Int16</param>
            /// <param name="numberOfTotalSteps">total for progress and scaling purposes</param>
            /// <param name="statusMessage">message to display to the user - goes on the stopwatch</param>
            public int UpdateGUIProgress(decimal progress, int numberOfTotalSteps, string statusMessage, IImageFormatFile bufferedFile)
            {
                // Without a callback nothing is stored and 0 is returned; with one, the values are
                // stored and 1 is returned whether or not the callback runs.
                if (this.updateGUIMethod != null)
                {
                    // upstate is this same object, so the writes below update this instance; the
                    // callback gets it by ref through this local, so replacing it inside the
                    // callback does not replace this object.
                    var upstate = this;
                    upstate.Progress = progress;
                    upstate.CurrentStatus = statusMessage;
                    upstate.NumberOfSteps = numberOfTotalSteps;

                    // Only a buffer longer than 1000 bytes triggers the callback: 1001 bytes does,
                    // exactly 1000 does not. The check reads the file passed in, not the one
                    // stored in this object.
                    if (bufferedFile.BufferedContent != null && bufferedFile.BufferedContent.Length > 1000)
                    {
                        this.updateGUIMethod.Invoke(statusMessage, upstate.numberOfTotalSteps, ref upstate);
                    }

                    return 1;
                }

                return 0;
            }

            public void ReportProgress(int progress)
            {
                this.Progress = progress;
            }

            public override string ToString()
            {
                return $"this is the current progress {progress}%, the current number of steps to perform {numberOfTotalSteps} and current status {statusMessage}";
            }

            public IImageFormatFile GetImageFileFormat() => currentImageFileFormat;
        }

        private Window referenceForTaskDialog;

        private IDevice defDevice;

        private UpdateStatusProgress currentUploadProgress;

        private Domain.StatusUpdateSpecialUpload uploadStatusMessage;

        private IImageFormatFile currentFileFormat;

        private Action operationFailed = OnFailedOperation;

        private IDevice olderHardwareDevice;

        /// <summary>
        /// This definition is old and will not be used in this model
        /// </summary>
        /// <param name="device"></param>
        /// <param name="referenceForTask"></param>
        /// <param name="statusMessage"></param>
        public ModelImageUploadOperation(object device, Window referenceForTask, Domain.StatusUpdateSpecialUpload statusMessage)
        {
            // This constructor always ends up with a file format, creating a default
            // ImageFormatFile when none is held.
            if (this.currentFileFormat == null)
                currentFileFormat = new ImageFormatFile();

            if (statusMessage == null && this.currentUploadProgress == null)
            {
                currentUploadProgress = new UpdateStatusProgress(null, currentFileFormat);
                // With no callback given, DefaultAction, which does nothing, stands in for it.
                statusMessage = DefaultAction;
            }

            // A device already held in the shared static SubContext is kept as the older hardware
            // device.
            if (subContext is IDevice)
                olderHardwareDevice = subContext as IDevice;

            uploadStatusMessage = statusMessage;

            // The upload starts at progress 0 of 100 steps with the status "Ready".
            this.currentUploadProgress = new UpdateStatusProgress(statusMessage, currentFileFormat);

            this.currentUploadProgress.Progress = 0;
            this.currentUploadProgress.NumberOfSteps = 100;
            this.currentUploadProgress.CurrentStatus = "Ready";

            if(referenceForTask != null)
                referenceForTaskDialog = referenceForTask;

            AppStateLabel = "Ready";
        }

        /// <param name="device">attempt to send a device file</param>
        /// <param name="referenceForTask">the window reference that this image upload is based off of</param>
        /// <param name="statusMessage">the current status message to be displayed each 10% of total transfer</param>
        public ModelImageUploadOperation(IDevice device, ImageFormatFile format, Window referenceForTask, Domain.StatusUpdateSpecialUpload statusMessage)
        {
            // Unlike the other constructor, a null format is not replaced, so currentFileFormat
            // stays null.
            if (format != null)
            {
                this.currentFileFormat = format;
            }

            if (device != null)
            {
                defDevice = device;
            }
            else
            {
                // With no device passed, the shared SubContext is checked for one, and a device
                // found there is marked as uploading an image.
                if (subContext is IDevice)
                {
                    this.olderHardwareDevice = subContext as IDevice;
                }

                if (olderHardwareDevice != null)
                    olderHardwareDevice.DeviceStatus = DeviceStatusOptions.UploadingImage;
            }

            // statusMessage may be null here; then UpdateGUIProgress stores nothing and returns 0.
            this.uploadStatusMessage = statusMessage;

            this.currentUploadProgress = new
                UpdateStatusProgress(statusMessage, currentFileFormat);

            this.currentUploadProgress.Progress = 0;
            this.currentUploadProgress.NumberOfSteps = 100;
            this.currentUploadProgress.CurrentStatus = "Ready";

            this.referenceForTaskDialog = referenceForTask;

            AppStateLabel = "Ready";
        }

        /// <summary>
        /// the logic to work the current progress and report out a value
        /// </summary>
        public decimal ReportProgress(int progress, IImageFormatFile fileFormat, StatusUpdateSpecialUpload currentStatusUpdateMethod)
        {
            // A callback passed here is adopted only when none is held yet; a held one is never
            // replaced.
            if (this.uploadStatusMessage == null && currentStatusUpdateMethod != null)
            {
                this.uploadStatusMessage = currentStatusUpdateMethod;
            }

            // Created only if missing; it then holds this call's file format.
            if (currentUploadProgress == null)
                currentUploadProgress = new UpdateStatusProgress(
                    uploadStatusMessage, fileFormat);

            // E.g. progress 40 with a 5000-byte buffer and a callback: Progress becomes 40, the
            // callback gets ("Uploading image...", 100), and 40 is returned. The steps are always
            // reported as 100.
            currentUploadProgress.Progress = (decimal)progress;
            currentUploadProgress.UpdateGUIProgress(currentUploadProgress.Progress, 100, "Uploading image...", fileFormat);

            return currentUploadProgress.Progress;
        }

        /// <summary>
        /// default action for updating the status message
        /// </summary>
        /// <param name="currentStatus"></param>
        /// <param name="numberOfSteps"></param>
        protected void DefaultAction(string currentStatus, int numberOfSteps, ref UpdateStatusProgress progress)
        {
        }

        /// <summary>
        /// gets and sets the current sub-object for typed based lookup in a implementer case
        /// </summary>
        public override object SubContext
        {
            get => ModelImageUploadOperation.subContext;
            set => ModelImageUploadOperation.subContext = value;
        }

        /// <summary>
        /// property that returns the typed device side for lookup and interrogation with the
        /// image uploaded to the GUI front side
        /// </summary>
        public IDevice Device => defDevice;

        /// <summary>
        /// the current Image File Format (JPG|BMP...)
        /// </summary>
        public IImageFormatFile CurrentFileFormat
        {
            get { return currentFileFormat; }
            set { currentFileFormat = value; }
        }

        public string AppStateLabel { get; set; }

        /// <summary>
        /// important
        /// </summary>
        public static void OnFailedOperation()
        { }

        /// <summary>
        /// if there's more stuff, then put it in here
        /// </summary>
        /// <param name="updater"></param>
        public override void UpdateWithBuilder(StringBuilder updater)
        {
            // A null or empty builder sets the label "Uploading image file..."; otherwise the
            // builder's text becomes the label.
            if (updater == null || updater.Length.Equals(0))
            {
                this.AppStateLabel = "Uploading image file...";
            }
            else
            {
                this.AppStateLabel = updater.ToString();
            }

            // E.g. ID "5" and a null builder give "Model 5 : Version : Image Upload for 82X Reader
            // Operation 1.1 currently Uploading image file...".
            string body = "Model " + ID + " : " + "Version" + " : " + "Image Upload for 82X Reader Operation" + " "
                + "1.1" + " currently " + AppStateLabel;

            this.DocumentXaml = "<ModelImageUploadOperation>" + body + "</ModelImageUploadOperation>";
        }

        /// <summary>
        /// returns a description of the instance and its current state
        /// </summary>
        public override string ToString()
        {
            // Unlike DocumentXaml this carries only the label, e.g. "Model Image Upload Operation
            // and currently Ready" after construction.
            return "Model Image Upload Operation" + " and currently " + AppStateLabel;
        }
    }
}
