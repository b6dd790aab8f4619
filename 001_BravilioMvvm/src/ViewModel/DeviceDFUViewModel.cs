/*
 * Lists serial ports that a native library reports as in firmware-recovery mode, and flashes a
 * chosen zip package to the selected port. LoadDFUDevices fills DFUDevices with one DeviceDFU per
 * port, and each DeviceDFU forwards native progress callbacks to its Progress and
 * ProgressVisibility properties. It also signals the view model through OnDownloadStatusHandler,
 * which drives DownloadProgress. A download first unpacks the package into a temp folder, then
 * runs the native recovery call on a worker task. It then rebuilds the port list.
 */
using Bravilio.Mvvm.Domain;
using Bravilio.Mvvm.VMDomain;
using static Bravilio.Mvvm.Domain.CodeDevice;
using Bravilio.Mvvm.Properties;
using Ionic.Zip;
using ResourceLibrary.LocalResources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Bravilio.Mvvm.ViewModel
{
    /// <summary>
    /// One recovery-mode port plus the progress state that the native recovery callback reports for
    /// it.
    /// </summary>
    public class DeviceDFU : ViewModelBase<DeviceDFU>
    {
        #region Implementation
        public delegate void DownloadStatusHandler(object sender, Boolean DownloadStatus);

        public DeviceDFU.DownloadStatusHandler OnDownloadStatusHandler { get; set; }

        /// <summary>
        /// Holds a delegate to Downloadprogress that is handed to the native recovery call, so it
        /// lives as long as this object does.
        /// </summary>
        public CodeUtil.downloadProgressNotification downloadProgressNotification = default;

        public String PortName
        {
            get;
            set;
        }

        int _Progress = default;
        /// <summary>
        /// Raises change notification only when the value differs, so repeated callbacks with the
        /// same percentage cause no extra UI updates.
        /// </summary>
        public int Progress
        {
            get
            {
                return _Progress;
            }
            set
            {
                if (value != _Progress)
                {
                    _Progress = value;
                    OnPropertyChanged("Progress");
                }
            }
        }

        /// <summary>
        /// Starts Hidden, and Downloadprogress shows it only while a file is downloading.
        /// </summary>
        public Visibility ProgressVisibility
        {
            get
            {
                return _ProgressVisibility;
            }
            set
            {
                if (value != _ProgressVisibility)
                {
                    _ProgressVisibility = value;
                    OnPropertyChanged("ProgressVisibility");
                }
            }
        }
        Visibility _ProgressVisibility = Visibility.Hidden;

        #endregion Implementation

        #region Constructor

        public DeviceDFU(String portName)
        {
            PortName = portName;
            downloadProgressNotification = Downloadprogress;
        }

        #endregion Constructor

        #region Private Methods
        
        /// <summary>
        /// Receives each native progress report and always returns 0 to the caller.
        /// </summary>
        private int Downloadprogress(IntPtr handle, CodeUtil.CodeFileDownloadStatus status, int progress)
        {
            // Status values not listed here leave the visibility unchanged while still updating
            // Progress.
            switch (status)
            {
                case CodeUtil.CodeFileDownloadStatus.Code_FileDownloading:
                    ProgressVisibility = Visibility.Visible;
                    break;

                case   CodeUtil.CodeFileDownloadStatus.Code_FileComplete:
                case CodeUtil.CodeFileDownloadStatus.Code_FileDownloadError:
                case CodeUtil.CodeFileDownloadStatus.Code_DeviceRebooting:
                case CodeUtil.CodeFileDownloadStatus.Code_DeviceConnected:
                        ProgressVisibility = Visibility.Hidden;
                    break;
            }

            Progress = progress;

            // Passes true on every report, so the view model's DownloadProgress stays set for as
            // long as callbacks arrive.
            OnDownloadStatusHandler?.Invoke(this, true);
            return 0;
        }
        #endregion
    }

    /// <summary>
    /// Binds the port list, the package path and the download command, and keeps
    /// IsEnabledDownloadBtn in step with them.
    /// </summary>
    public class DeviceDFUViewModel : ViewModelBase<DeviceDFUViewModel>
    {
        
        #region Private readonly
        private IDLGService DLGService;
        
        #endregion
        #region Constructor
        public DeviceDFUViewModel(IDLGService dlgService)
        {
            DLGService = dlgService;
            DFUDevices = new ObservableCollection<DeviceDFU>();
            DFUDevices.CollectionChanged += DFUDevices_CollectionChanged;
            DownloadDFUCommand = new RelayCommand(OnDownloadDFUCommand);
            OpenFileBrowserCommand = new RelayCommand(OpenFileBrowserDlg);
            // Runs after the CollectionChanged subscription, so the first added device becomes the
            // selection.
            LoadDFUDevices();
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// An empty or cancelled dialog result leaves the current path unchanged.
        /// </summary>
        private void OpenFileBrowserDlg()
        {
            var filepath = DLGService.ShowOpenFileDialog(filter: MainWindowRes.DownloadFileFilter82x, title: MainWindowRes.LoadConfigTitle);
            if (!String.IsNullOrEmpty(filepath))
            {
                DownloadFileNameText = filepath;
            }
        }
        /// <summary>
        /// Only fills an empty selection, so adding more ports never moves an existing choice.
        /// </summary>
        private void DFUDevices_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (SelectedDFUDevice == null && DFUDevices.Count > 0)
            {
                SelectedDFUDevice = DFUDevices[0];
            }
            EnabledDownloadButton();
        }

        String _DownloadFileNameText = String.Empty;
        
        /// <summary>
        /// Each new path rechecks the button state, which includes whether the file exists.
        /// </summary>
        public String DownloadFileNameText
        {
            get
            {
                return _DownloadFileNameText;
            }
            set
            {
                if (value != _DownloadFileNameText)
                {
                    _DownloadFileNameText = value;
                    OnPropertyChanged("DownloadFileNameText");
                    EnabledDownloadButton();
                }
            }
        }

        Boolean _DownloadProgress = false;
        public Boolean DownloadProgress
        {
            get
            {
                return _DownloadProgress;
            }
            set
            {
                if (value != _DownloadProgress)
                {
                    _DownloadProgress = value;
                    OnPropertyChanged("DownloadProgress");
                }
            }
        }


        /// <summary>
        /// The native call writes all port names into one buffer of up to 1000 characters.
        /// </summary>
        private void LoadDFUDevices()
        {
            StringBuilder DFUPortName = new StringBuilder(1000);
            CodeUtil.NativeMethods.Code_GetDFUDevices(DFUPortName, (uint)DFUPortName.Capacity);

            // Splitting on "COM" and adding the prefix back yields one name per port; for example,
            // "COM3COM7" gives "3" and "7", which become "COM3" and "COM7".
            string[] splitSpace = DFUPortName.ToString().Split(new String[] { "COM" }, StringSplitOptions.RemoveEmptyEntries);
            // Clearing the selection before Clear lets the first added device be picked again.
            SelectedDFUDevice = null;
            DFUDevices.Clear();
            foreach (var portName in splitSpace)
            {
                DeviceDFU dfu = new DeviceDFU("COM" + portName);
                dfu.OnDownloadStatusHandler += OnDownloadStatusHandler;
                DFUDevices.Add(dfu);
            }
        }
        /// <summary>
        /// Unpacks the package, runs the recovery call, then reloads the ports; any exception is
        /// shown in a message box.
        /// </summary>
        private async void OnDownloadDFUCommand()
        {
            string cortexTempDirectory = Path.GetTempPath() + @"CortexTools3\BSRecovery\";
            List<string> ExtractedFiles = new List<string>();
            try
            {
            // Deleting the old folder first stops files from an earlier package from being flashed
            // along with the new one.
            if (System.IO.Directory.Exists(cortexTempDirectory))
            {
                DirectoryInfo di = new DirectoryInfo(cortexTempDirectory);
                di.Delete(true);

            }

            string extractRoot = Path.GetFullPath(cortexTempDirectory);
            // Reads the zip at the chosen path.
            using (ZipFile zip = ZipFile.Read(DownloadFileNameText))
            {
                foreach (ZipEntry e in zip)
                {
                    // Skips .json entries, so they are never placed in the folder given to the
                    // native call.
                    if (Path.GetExtension(e.FileName) == ".json")
                        continue;

                    // Resolves each entry against the extraction root and skips any entry whose
                    // full path falls outside it.
                    string targetPath = Path.GetFullPath(Path.Combine(extractRoot, e.FileName));
                    if (!targetPath.StartsWith(extractRoot, StringComparison.OrdinalIgnoreCase))
                        continue;

                    e.Extract(cortexTempDirectory, ExtractExistingFileAction.OverwriteSilently);
                    ExtractedFiles.Add(cortexTempDirectory + e.FileName);
                }
            }

            // The blocking native recovery call runs off the UI thread, and the progress delegate
            // of the selected device receives its reports.
            await Task.Run(() =>
                {
                    CodeUtil.NativeMethods.Code_PerformDFURecovery(new StringBuilder(SelectedDFUDevice.PortName), new StringBuilder(cortexTempDirectory), SelectedDFUDevice.downloadProgressNotification); 
                }
                );
            // A recovered device leaves recovery mode, so the port list is rebuilt; this clears
            // the collection and the selection moves to the first listed device.
            LoadDFUDevices();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
            // Runs on success and on failure, so DownloadProgress always ends false.
            OnDownloadStatusHandler(this, false);
            }
        }

        private void OnDownloadStatusHandler(object sender, Boolean DownloadStatus)
        {
            DownloadProgress = DownloadStatus;
        }
        /// <summary>
        /// Enables the button only when at least one port exists and the path names an existing
        /// file.
        /// </summary>
        private void EnabledDownloadButton()
        {
            // The property has no notifying setter, so the change is announced by hand on the next
            // line.
            IsEnabledDownloadBtn = (DFUDevices.Count > 0 && !String.IsNullOrEmpty(DownloadFileNameText) && File.Exists(DownloadFileNameText));
            OnPropertyChanged("IsEnabledDownloadBtn");
        }
        #endregion

        #region Public
        public ObservableCollection<DeviceDFU> DFUDevices { get; private set; }

        public DeviceDFU SelectedDFUDevice
        {
            get;
            set;
        }

        public ICommand DownloadDFUCommand
        {
            get;
            set;
        }
        public ICommand OpenFileBrowserCommand { get; private set; }


        public Boolean IsEnabledDownloadBtn {
            get;
            set;
        }
        #endregion
    }
}
