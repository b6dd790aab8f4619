using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using static Bravilio.Mvvm.Domain.CodeDevice;
using ResourceLibrary.LocalResources;

namespace Bravilio.Mvvm.Domain;

/// <inheritdoc cref="BasicModel"/>
public class ModelFileDownloadReaderOperation : BasicModel, IModel
{
    /// <summary>
    /// Static, so every instance shares one value; each constructor call replaces it with that
    /// instance's device.
    /// </summary>
    private static object subContext = new object();

    /// <summary>
    /// Static string value that appends "STATIC MESSAGE FOR MODEL " with the current log string value.
    /// </summary>
    public static string ErrorMessage { get; set; } = default;

    /// <inheritdoc cref="UpdateStatusProgress"/>
    private UpdateStatusProgress entireOperationStatus = default;

    /// <summary>
    /// Holds a reference to a Custom.dll window element that can be used as a data context owner for another creation of a window 
    /// </summary>
    private Window referenceForTaskDialog = null;

    /// <inheritdoc cref="UpdateStatusProgress"/>
    private UpdateStatusProgress downloadProgress = default;

    /// <summary>
    /// Set once in the constructor; the failure path in DoWork resets this device's Status.
    /// </summary>
    private IDevice defDevice = default;

    /// <summary>
    /// Static variable containing a dictionary holding names of readers and readers being currently updated 
    /// </summary>
    private static ConcurrentDictionary<string, IDevice> updatingReaders = new ConcurrentDictionary<string, IDevice>();

    /// <summary>
    /// Static and shared by all instances. Each constructor replaces it with its window, so dialogs
    /// go to the most recently built model's window.
    /// </summary>
    private static object statusUpdateOwner = new object();

    /// <summary>
    /// Performs an operation when there is failure in a particular case
    /// </summary>
    public static void OnFailedOperation()
    {
        // Copied once so the dialog constructor and Show receive the same text.
        string messageForReader = ErrorMessage;

        // No dialog unless the owner is a Window; before any constructor has run it is a plain
        // object.
        if (statusUpdateOwner is Window window)
        {
            /* Make sure the info msg window is visible */
            window.Dispatcher.Invoke(() =>
            {
                // Marshalled onto the window's UI thread because failures are reported from worker
                // threads.
                new WpfDialogService(MainWindowRes.ErrorDownloadTitle, MainWindowRes.ErrorDownloadHeader, messageForReader, ButtonType.Ok)
                .Show(messageForReader, statusUpdateOwner as Window);   // creates an info window to communicate with the user
            });
        }
    }

    /// <summary>
    /// Delegate for performing an operation when a failure occurs
    /// </summary>
    Action operationFailed = OnFailedOperation;

    /// <summary>
    /// Protected construct string containing a value that can be manipulated by instances of this class along the application 
    /// </summary>
    protected string errorMsg = string.Empty;

    /// <summary>
    /// Init the device, a given reference to a <see cref="System.Windows.Window"/> element that serves as owner for its data context and 
    /// the update dictionary (<see cref="StatusUpdateSpecialDownload"/>) delegate.
    /// </summary>
    /// <param name="device">Reference to a CR8200 device</param>
    /// <param name="referenceForTask">A custom <see cref="System.Windows.Window"/> that can serve as custom data context</param>
    /// <param name="statusOperation">Delegate to perform custom status update operation</param>
    public ModelFileDownloadReaderOperation(IDevice device, Window referenceForTask, StatusUpdateSpecialDownload statusOperation)
    {
        defDevice = device;
        // Assigned to the field, not through SubContext, so the device is not registered in
        // updatingReaders here.
        subContext = defDevice;

        // Initialize the helper and window to update the status 
        referenceForTaskDialog = referenceForTask;
        // Replaces the shared static owner for every instance, not only this one.
        statusUpdateOwner = referenceForTask;

        // One empty name, so the array is not null after construction.
        FileNamesToDownload = new string[] { string.Empty };
        // Both trackers share the same delegate, so updates from either reach the same callback.
        downloadProgress = new UpdateStatusProgress(statusOperation);
        entireOperationStatus = new UpdateStatusProgress(statusOperation);
        // Static, so this clears the message for every instance.
        ErrorMessage = string.Empty;
    }

    /// <inheritdoc cref="IModel.SubContext"/>
    public override object SubContext
    {
        get => subContext;
        set
        {
            // Any value is stored, but only an IDevice is registered below.
            subContext = value;
            if(subContext is IDevice)
            {
                // Only the first device per serial number is kept; a later device with the same
                // serial does not replace it.
                if (!updatingReaders.Keys.Contains((value as IDevice).SerialNumber))
                {
                    updatingReaders[(value as IDevice).SerialNumber] = (value as IDevice);
                }
            }
        }
    }

    /// <inheritdoc cref="IDevice"/>
    public IDevice Device => defDevice;

    /// <summary>
    /// Property that sets the name of the file to download from the reader's contents, the files need to be in reader's content section
    /// </summary>
    public string[] FileNamesToDownload { get; set; } = null;

    /// <summary>
    /// Property to get the <see cref="UpdateStatusProgress"/> member
    /// </summary>
    public UpdateStatusProgress GeneralProgress => entireOperationStatus;

    /// <summary>
    /// The current message status for the down load process
    /// </summary>
    public string AppStateLabel { get; set; } = default;

    /// <inheritdoc cref="IModel.UpdateWithBuilder(StringBuilder)"/>
    public override void UpdateWithBuilder(StringBuilder updater)
    {
        // A null builder leaves DocumentXaml unchanged.
        if (updater == null)
        {
            return;
        }

        string ModelVersionDescription = $"Model {ID} : Version File Download for 82X Reader Operation 1.1";
        string[] parsingInformation = { string.Empty };
        string update = updater.ToString();
        DocumentXaml = $"<ModelFileDownloadReaderOperation>{ModelVersionDescription}</ModelFileDownloadReaderOperation>";
        if (update.Length > 0)
        {
            parsingInformation = update.Split('\n').Length > 0 ? update.Split('\n') : parsingInformation;
        }
    }

    /// <summary>
    /// StatusUpdate delegates to update the statics for the current 8200 Readers being updated.
    /// </summary>
    /// <param name="commandsForUpdate">The command to send to the reader for updating its contents with the file associated to it</param>
    /// <param name="fileNameToUseForReader">An existing file in the system, make sure it exists</param>
    /// <param name="currentReader">Valid reference to a CR8200 reader device instance</param>
    public void StatusUpdateForCurrent8200Readers(string fileNameToUseForReader, IDevice currentReader, StringBuilder commandsForUpdate, Window dataContextOwner)
    {
        // A null reader leaves status and progress untouched.
        if (currentReader == null)
        {
            return;
        }

        // a group of commands to be sent to the current 8200 reader
        string[] commandsToUpdate = { string.Empty };
        // commandsForUpdate must not be null.
        string update = commandsForUpdate.ToString();
        if (update.Length > 0)
        {
            // Lines split from "\r\n" text keep their "\r"; the filter below trims it before
            // testing.
            commandsToUpdate = update.Split('\n').Length > 0 ? update.Split('\n') : commandsToUpdate;
        }

        // Per-call progress is reset before the commands are counted.
        downloadProgress.Progress = decimal.Zero;
        downloadProgress.Visibility = Visibility.Visible;
        downloadProgress.NumberOfSteps = 0;
        BackgroundWorker cmdWorker;
        int progValue = 0;
        int numCmds = 0;
        List<string> execFiles = new List<string>();
        Dictionary<string, BackgroundWorker> cmdWorkerDict = new Dictionary<string, BackgroundWorker>();

        // filling the download state current action property 
        currentReader.Status = MainWindowRes.DownloadStatusDownloading;

        // Setup BackgroundWorker for each command, store them in the dictionary.
        foreach (var cmd in commandsToUpdate)
        {
            // The lowered, trimmed copy is only used for filtering; the worker receives the
            // original line, including its case and any trailing "\r".
            var currCommand = cmd.ToLower().Trim();
            // Skips blank lines and lines starting with "//" or ";", e.g. "  // note" and ";
            // note".
            if ((!currCommand.Equals("\r")) && !string.IsNullOrEmpty(currCommand) && (!currCommand.Trim().StartsWith("//")) && (!currCommand.StartsWith(";")))
            {
                // A new GUID per command, so no two commands share a temp file.
                string execFile = Path.GetTempPath() + Guid.NewGuid().ToString() + ".crccs";
                cmdWorker = CreateSingleCommandExecutionWorker(cmd, execFile, fileNameToUseForReader);
                execFiles.Add(execFile);
                // Keyed by path; Add throws on a duplicate key, which the GUID names make
                // improbable.
                cmdWorkerDict.Add(execFile, cmdWorker);
                numCmds++;
            }
        }

        // filling the progress value for tx/rx 
        downloadProgress.NumberOfSteps = numCmds;
        entireOperationStatus.CurrentFileName = fileNameToUseForReader;
        // Accumulates across calls on this instance, and each command passed through the loop
        // takes one back off. Example: 2 outstanding plus 3 new gives 5, and after the loop 2
        // remain.
        entireOperationStatus.NumberOfSteps += numCmds;

        // iterate through command process list and execute the command.
        foreach (var execFile in execFiles)
        {
            if (cmdWorkerDict.TryGetValue(execFile, out cmdWorker))
            {
                // start execution of the command
                downloadProgress.CurrentFileName = execFile;
                // Only starts the worker; the loop does not wait for it, so the count drops and
                // the file is deleted while the worker may still be running.
                progValue += ExecuteCommandByReaderWorkerAsynch(execFile, cmdWorker, downloadProgress.NumberOfSteps, entireOperationStatus.NumberOfSteps);
                --entireOperationStatus.NumberOfSteps;
                if (File.Exists(execFile))
                {
                    File.Delete(execFile);
                }
            }
        }

        // update complete.
        if (entireOperationStatus.NumberOfSteps.Equals(0))
        {
            currentReader.Status = MainWindowRes.DownloadStatusSuccess;

            if (!currentReader.DeviceStatus.Equals(DeviceStatusOptions.Ready))
            {
                currentReader.DeviceStatus = DeviceStatusOptions.Ready;
            }

            // Set to 100 outright, since the per-step increments in DoWork stop short of it.
            entireOperationStatus.Progress = 100;
        }
    }

    /// <summary>
    /// Saves the status of the command and create a file to hold the contents of it using the temporal path and naming options available in .NET
    /// </summary>
    /// <param name="command">-file: (filename)</param>
    /// <param name="tempName">Name that can be given to the file saved in system</param>
    /// <param name="tempFileNameForReader"></param>
    /// <returns>An instance of <see cref="BackgroundWorker"/> class that is triggered when the a file is ready to be sent to a reader</returns>
    /// <exception cref="Exception">Also, throws any other exceptions that can happen while the creation of the file is happening</exception>
    public BackgroundWorker CreateSingleCommandExecutionWorker (string command, string tempName, string tempFileNameForReader)
    {
        // A failure while writing the file shows a dialog and is rethrown, so no worker is made
        // and the caller's loop stops with the exception.
        try
        {
            if (File.Exists(tempName))
            {
                File.Delete(tempName);
            }

            // Writes two lines, the command and a "\n" line, each ending in Environment.NewLine.
            File.WriteAllLines(tempName, new[] { command, "\n" });
            downloadProgress.CurrentFileName = tempName;
        }
        catch (Exception e)
        {
            /* Make sure the info msg window is visible */
            new WpfDialogService(MainWindowRes.ErrorDownloadTitle, MainWindowRes.ErrorDownloadHeader, e.Message, ButtonType.Ok)
            .Show(e.Message, statusUpdateOwner as Window) ;   // creates an info window to communicate with the user
            throw e; 
        }

        // Create a background thread that calls functions to prepare and send files to reader.      
        BackgroundWorker worker = new BackgroundWorker();
        // BackgroundWorker raises this on the context that called RunWorkerAsync, which is the UI
        // thread when started from there.
        worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler((s, args) =>
        {
            try
            {
                // Reading Result throws when DoWork ended with an uncaught exception; the catch
                // below turns that into an error dialog.
                if ((int)args.Result == 0)
                {
                    downloadProgress.Progress = decimal.Zero;
                }

                // UpdateGUIProgress writes NumberOfSteps back with the same value it already
                // holds.
                downloadProgress.UpdateGUIProgress(downloadProgress.Progress, downloadProgress.NumberOfSteps, entireOperationStatus.CurrentFileName);
                AppStateLabel = $"Finished with the execution of the command {command} in file {tempName}";
            }
            catch (Exception e)
            {
                /* Make sure the info msg window is visible */
                if (statusUpdateOwner is Window referenceOwner)
                {
                    referenceOwner.Dispatcher.Invoke(new Action(() =>
                    {
                        new WpfDialogService(MainWindowRes.ErrorDownloadTitle, MainWindowRes.ErrorDownloadHeader, $"{e.Message}", ButtonType.Ok)
                        .Show($"{e.Message}", statusUpdateOwner as Window); // creates an info window to communicate with the user
                    }));
                }
            }
        });

        // Runs on a thread-pool thread, not the UI thread.
        worker.DoWork += new DoWorkEventHandler((s, args) =>
        {
            try
            {
                int result = 1;
                // Success is the default; only a CodeDeviceException sets 0.
                args.Result = result;                    /* 0 fail, 1 success */

                // Integer division happens before the cast: 3 steps give 33 each, more than 100
                // steps give 0, and 0 steps throw DivideByZeroException, which the catch below
                // does not handle.
                decimal percentageInCompleteValue = (decimal)(100 / downloadProgress.NumberOfSteps);
                // Keeps one more step from passing 100. Example with 3 steps: 0, 33, 66, then 66 <
                // 67 gives 99.
                if (downloadProgress.Progress < (100 - percentageInCompleteValue))
                {
                    downloadProgress.Progress += percentageInCompleteValue;
                }

                if (downloadProgress.Progress > 100)
                {
                    // guarantees that the value "rounds down"
                    downloadProgress.Progress = Math.Min((Math.Floor(downloadProgress.Progress)), 100);
                }
            }
            catch (CodeDeviceException ex)
            {
                // 0 makes the completed handler reset download progress to zero.
                int result = 0;
                args.Result = result;                    /* 0 fail, 1 success */

                // set our progress to 0 and let the user know we are done.  They are responsible for closing the dialog
                string errMsgNoFileCreated = $"There was a problem with the current operation while processing command {command} there is information in the file {entireOperationStatus.CurrentFileName}";
                string timerTag = $"\r\nHere is the error description : {ex.Message} \r\nand the stack : \r\n{ex.StackTrace}";

                // Stored on this instance in errorMsg.
                errorMsg = errMsgNoFileCreated + timerTag;
                ErrorMessage = errorMsg;
                if (referenceForTaskDialog != null)
                {
                    // Runs OnFailedOperation on the window's UI thread; the worker thread waits
                    // until it returns.
                    referenceForTaskDialog.Dispatcher.Invoke(operationFailed);
                }

                /* Indicate operation has finished */
                downloadProgress.UpdateGUIProgress(decimal.Zero, 0, errMsgNoFileCreated);
                // After a failure both trackers are set to progress 0 with 0 steps, and the device
                // goes back to ready.
                defDevice.Status = MainWindowRes.StatusReady;
                /* Indicate operation has finished */
                entireOperationStatus.UpdateGUIProgress(decimal.Zero, 0, errMsgNoFileCreated);
            }
        });

        return worker;
    }

    /// <summary>
    /// Function to find the current context working with the reader available at the moment, a multi-thread operation can be related to the case where several opearations are 
    /// required to have the path within the port available and pluged at the moment.
    /// </summary>
    /// <param name="svn">Serial port number of a reader instance, stands for Serial Vendor Number</param>
    /// <returns>An valid instance of <see cref="IDevice"/> interface.</returns>
    public IDevice ReadersInContext(string svn)
    {
        // Returns null for a serial not registered through the SubContext setter.
        return updatingReaders.Keys.Contains(svn) ? updatingReaders[svn] : null;
    }

    /// <summary>
    /// Execute a command with parameters on a specific reader.
    /// </summary>
    /// <param name="fileNameToDownload">Existing file to be forwareded to the reader with a give path</param>
    /// <param name="worker">Any existing <see cref="BackgroundWorker"/> instance</param>
    /// <returns>Result status when an operation has finished in a 0 or > than 0 integer value</returns>
    int ExecuteCommandByReaderWorkerAsynch (string fileNameToDownload, BackgroundWorker worker, int progressInSteps, int stepsYetToBeCompleted)
    {
        // 1 only when the file exists and the worker was started; otherwise 0 and the worker never
        // runs.
        int result = 0;
        /* Last Section where we make sure the actions being taken on the downloading and estimation of docunment are valid */
        GeneralProgress.Visibility = downloadProgress.Visibility;
        if (!(string.IsNullOrEmpty(fileNameToDownload)))
        {
            if (File.Exists(fileNameToDownload))
            {
                worker.WorkerReportsProgress = true;
                result = 1;
                // Returns at once; the work continues on the worker's thread.
                worker.RunWorkerAsync();
            }
        }

        return result;
    }

    /// <inheritdoc cref="IModel.ToString"/> 
    public override string ToString()
    {
        return $"Model is File Download Reader Operation, downloading {downloadProgress.CurrentFileName} with current progress : {downloadProgress.Progress}%";
    }

    /// <summary>
    /// Update the status is to help keep track of specific operation status in GUI
    /// </summary>
    public class UpdateStatusProgress
    {
        /// <summary>
        /// May be null; then UpdateGUIProgress changes nothing and returns 0.
        /// </summary>
        private StatusUpdateSpecialDownload updateGUIMethod;
        private decimal progress;
        /// <summary>
        /// The initializer gives 1, but the delegate constructor resets it to 0; only the object
        /// constructor keeps 1.
        /// </summary>
        private int numberOfTotalSteps = 1;
        private Visibility visibility;
        private object v;

        private string currentFile = string.Empty;

        /// <summary>
        /// gets the name of the file currently processed and/or being downloaded
        /// </summary>
        public string CurrentFileName { get => currentFile; set => currentFile = value; }

        /// <summary>
        /// The current percentage of remaining steps left to complete the operation
        /// </summary>
        public int NumberOfSteps { get => numberOfTotalSteps; set => numberOfTotalSteps = value; }

        /// <summary>
        /// Ths current progress on the multi-step operation in turn executed by an external context or thread, example, a worker, backgroundworker.
        /// </summary>
        public decimal Progress {
            get { return progress; }
            set { progress = value; }
        }

        /// <summary>
        /// Update the visibility of the progress bar.
        /// </summary>
        public Visibility Visibility
        {
            get { return visibility; }
            set { visibility = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateStatusProgress"/> class.
        /// </summary>
        public UpdateStatusProgress(StatusUpdateSpecialDownload updateMethod)
        {
            progress = default;
            visibility = Visibility.Hidden;
            updateGUIMethod = updateMethod;
            currentFile = string.Empty;
            numberOfTotalSteps = default;
        }

        /// <summary>
        /// Stores the passed reader specific value
        /// </summary>
        /// <param name="readerValue">The reader value for this</param>
        public UpdateStatusProgress(object readerValue)
        {
            // Leaves updateGUIMethod null, so UpdateGUIProgress on this instance always returns 0.
            this.v = readerValue;
        }

        /// <summary>
        /// Update the ui or gui with the progress and the number of steps (readers) being updated or worked on the moment
        /// </summary>
        /// <param name="progress">Progress value</param>
        /// <param name="numberOfTotalSteps">The total number of readers</param>
        /// <param name="fileName">The name of the file downloaded to readers</param>
        /// <returns>1 if method execution was a success or 0 if otherwise</returns>
        public int UpdateGUIProgress(decimal progress, int numberOfTotalSteps, string fileName)
        {
            var result = 0;
            if (updateGUIMethod != null)
            {
                // A reference to this same instance, not a copy; the assignments below change this
                // object.
                UpdateStatusProgress overridedFile = this;
                overridedFile.Progress = progress;
                // Saved so the callback sees fileName while this instance keeps its previous name
                // afterwards.
                string storeCurrentFileName = overridedFile.CurrentFileName;
                overridedFile.CurrentFileName = fileName;
                overridedFile.NumberOfSteps = numberOfTotalSteps;
                // Passed by ref: if the callback assigns another instance, the restore below
                // applies to that instance instead.
                this.updateGUIMethod(fileName, overridedFile.numberOfTotalSteps, ref overridedFile);
                overridedFile.CurrentFileName = storeCurrentFileName;
                // Progress and NumberOfSteps keep the passed values; only CurrentFileName is
                // restored.
                return 1;
            }

            return result;
        }

        /// <inheritdoc cref="Object.ToString()"/>
        public override string ToString()
        {
            return $"this is the current progress {progress}%, the current number of steps to perform {numberOfTotalSteps} and current file name {currentFile}";
        }
    }
}
