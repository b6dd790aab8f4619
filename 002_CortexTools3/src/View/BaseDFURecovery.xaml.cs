/*
 * Lets the user pick a device port reported by a native call, choose a zip archive and run a
 * recovery download to that device. The window creates a DeviceDFUViewModel as its data context.
 * The view model fills DFUDevices from the native port list and enables the download button when a
 * device exists and the chosen file exists. On the command, it extracts the archive's non-JSON
 * entries into a temp folder, then hands that folder and the selected port to the native recovery
 * call on a worker task. Each DeviceDFU turns native progress callbacks into Progress and
 * ProgressVisibility changes and raises its status event, which sets DownloadProgress; after the
 * run the list is reloaded and DownloadProgress is cleared.
 */
using Bravilio.Mvvm.Domain;
using Bravilio.Mvvm.VMDomain;
using static Bravilio.Mvvm.Domain.CodeDevice;
using static Bravilio.Mvvm.Domain.ReaderMethods;
using Bravilio.Mvvm.ViewModel;
using Ionic.Zip;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;

namespace CortexTools3.View
{
    /// <summary>
    /// BaseDFURecovery.xaml の相互作用ロジック
    /// </summary>
    public partial class BaseDFURecovery : Window
    {
        public BaseDFURecovery()
        {
            InitializeComponent();

            // The view model loads the device list in its constructor, so the native port query
            // runs while the window is being built.
            DataContext = new DeviceDFUViewModel();
        }

        /// <summary>
        /// Both buttons only close the window; the download itself is started through
        /// DownloadDFUCommand.
        /// </summary>
        private void DownloadOpen_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        public class DeviceDFU : NotifyPropertyChanged
        {
            /// <summary>
            /// Keeping the delegate in a field keeps it reachable while this object is alive; this
            /// instance is what the native recovery call receives.
            /// </summary>
            public CodeUtil.downloadProgressNotification downloadProgressNotification;
            public DownloadStatusHandler OnDownloadStatusHandler { get; set; }
            public delegate void DownloadStatusHandler(object sender, bool DownloadStatus);

            public string PortName { get; set; }
            private int _Progress;
            public int Progress
            {
                get => _Progress;
                set
                {
                    // Repeated callbacks with the same percentage raise no change notification.
                    if (value != _Progress)
                    {
                        _Progress = value;
                        OnPropertyChanged("Progress");
                    }
                }
            }
            private Visibility _ProgressVisibility = Visibility.Collapsed;
            public Visibility ProgressVisibility
            {
                get => _ProgressVisibility;
                set
                {
                    if (value != _ProgressVisibility)
                    {
                        _ProgressVisibility = value;
                        OnPropertyChanged("ProgressVisibility");
                    }
                }
            }

            public DeviceDFU(string portName)
            {
                this.PortName = portName;
                downloadProgressNotification = new CodeUtil.downloadProgressNotification(this.downloadprogress);
            }

            /// <summary>
            /// Failure, in-progress, NEED_NMIBSR and NONE hide the bar, FLASH_INITIALIZED shows it,
            /// and success and verify failure leave it as it is. Progress is stored for every
            /// status, and the handler is raised with true each time, so DownloadProgress stays set
            /// until the command clears it. Returns 0 to the native caller.
            /// </summary>
            private int downloadprogress(IntPtr handle, CodeFileDownloadStatus status, int progress)
            {
                switch (status)
                {
                    case CodeFileDownloadStatus.FLASH_FAILURE:
                    case CodeFileDownloadStatus.FLASH_IN_PROGRESS:
                    case CodeFileDownloadStatus.NEED_NMIBSR:
                    case CodeFileDownloadStatus.NONE:
                        ProgressVisibility = Visibility.Collapsed;
                        break;
                    case CodeFileDownloadStatus.FLASH_INITIALIZED:
                        ProgressVisibility = Visibility.Visible;
                        break;
                    case CodeFileDownloadStatus.FLASH_SUCCESS:
                        break;
                    case CodeFileDownloadStatus.FLASH_VERIFY_FAILURE:
                        break;

                }

                Progress = progress;
                // Null-conditional because a DeviceDFU created outside LoadDFUDevices has no
                // handler attached.
                OnDownloadStatusHandler?.Invoke(this, true);
                return 0;
            }

        }

        public class DeviceDFUViewModel : NotifyPropertyChanged
        {
            #region property

            #region Read
            public ObservableCollection<DeviceDFU> DFUDevices { get; private set; }
            #endregion
            #region Write
            public DeviceDFU SelectedDFUDevice { get; set; }
            public ICommand DownloadDFUCommand { get; set; }
            public bool IsEnabledDownloadBtn { get; set; }
            private string _DownloadFileNameText = string.Empty;
            #endregion

            #endregion

            #region Method
            public DeviceDFUViewModel()
            {
                DFUDevices = new ObservableCollection<DeviceDFU>();
                DFUDevices.CollectionChanged += DFUDevices_CollectionChanged;
                DownloadDFUCommand = new RelayCommand(OnDownloadDFUCommand);

                LoadDFUDevices();
            }

            private void DFUDevices_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
            {
                // Picks the first device only when none is selected; since LoadDFUDevices nulls
                // the selection before Clear, the first device added after a reload becomes
                // selected.
                if(SelectedDFUDevice == null && DFUDevices.Count > 0)
                {
                    SelectedDFUDevice = DFUDevices[0];
                }

                // Button state follows the device count on every add, remove or clear.
                EnabledDownloadButton();
            }

            public string DownloadFileNameText
            {
                get => _DownloadFileNameText;
                set
                {
                    if (value != _DownloadFileNameText)
                    {
                        _DownloadFileNameText = value;
                        OnPropertyChanged("DownloadFileNameText");
                        // The file check runs when the text changes, so a file deleted later is
                        // not noticed until another change to the name or the list.
                        EnabledDownloadButton();
                    }
                }
            }
            #endregion

            #region Add Events
            private void LoadDFUDevices()
            {
                StringBuilder sb = new StringBuilder(1000);
                // The StringBuilder's capacity of 1000 is passed as the buffer size.
                CodeUtil.NativeMethods.Code_GetDFUDevices(sb, (uint)sb.Capacity);
                // Splitting on "COM" and re-adding the prefix gives one port per piece, e.g.
                // "COM3COM7" yields "3" and "7", which become "COM3" and "COM7".
                var splitocom = sb.ToString().Split(new string[] { "COM" }, StringSplitOptions.RemoveEmptyEntries);

                // With no devices returned, the selection stays null and the button is disabled.
                SelectedDFUDevice = null;
                DFUDevices.Clear();
                foreach (string com in splitocom)
                {
                    DeviceDFU device = new DeviceDFU("COM" + com);
                    device.OnDownloadStatusHandler += OnDownloadStatusHandler;
                    DFUDevices.Add(device);
                }
            }
            
            private async void OnDownloadDFUCommand()
            {
                List<string> DownloadFileList = new List<string>();
                // A fixed temp folder; deleting it first means each run sends only this archive's
                // files.
                string cortexTempDirectory = Path.GetTempPath() + "CortexTools3\\BSRecovery\\";
                try
                {
                if (Directory.Exists(cortexTempDirectory))
                {
                    var cortexTempDirInfo = new DirectoryInfo(cortexTempDirectory);
                    cortexTempDirInfo.Delete(true);
                }

                string cortexTempFullPath = Path.GetFullPath(cortexTempDirectory);
                using (ZipFile zip = ZipFile.Read(DownloadFileNameText))
                {
                    foreach (ZipEntry e in zip)
                    {
                        string entryFullPath = Path.GetFullPath(Path.Combine(cortexTempDirectory, e.FileName));
                        // Entries whose resolved path falls outside the temp folder, such as names
                        // containing "..", are skipped instead of extracted.
                        if (!entryFullPath.StartsWith(cortexTempFullPath, StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        // The comparison is case-sensitive, so only entries ending exactly in
                        // ".json" are left out; everything else is extracted, overwriting, and its
                        // path recorded.
                        if (Path.GetExtension(e.FileName) != ".json")
                        {
                            e.Extract(cortexTempDirectory, ExtractExistingFileAction.OverwriteSilently);
                            DownloadFileList.Add(cortexTempDirectory + e.FileName);
                        }
                    }
                }
                }
                catch (Exception ex)
                {
                    // Any failure in deleting, reading or extracting shows the message and returns
                    // before the native call.
                    MessageBox.Show(ex.Message);
                    return;
                }

                // The native recovery runs on a thread pool thread, so the window stays responsive
                // while awaiting it.
                await Task.Run(() =>
                {
                    // The port and folder are passed as StringBuilders, and the selected device's
                    // delegate receives progress.
                    CodeUtil.NativeMethods.Code_PerformDFURecovery(new StringBuilder(SelectedDFUDevice.PortName), new StringBuilder(cortexTempDirectory), SelectedDFUDevice.downloadProgressNotification);
                });
                // Reloading builds new DeviceDFU objects, so the list shows the ports present
                // after recovery.
                LoadDFUDevices();

                // Clears DownloadProgress once the run ends, whatever the native call did.
                OnDownloadStatusHandler(this, false);
            }

            private void OnDownloadStatusHandler(object sender, bool DownloadStatus)
            {
                // Dispatcher.CurrentDispatcher is the dispatcher of whichever thread raised the
                // status.
                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(() =>
                {
                    DownloadProgress = DownloadStatus;
                });
            }

            private void EnabledDownloadButton()
            {
                // All three must hold: at least one device, a non-empty name and an existing file;
                // e.g. an empty list disables the button even with a valid file.
                IsEnabledDownloadBtn = DFUDevices.Count > 0 && !string.IsNullOrEmpty(DownloadFileNameText) && File.Exists(DownloadFileNameText);
                // Raised by hand because IsEnabledDownloadBtn is an auto-property with no
                // notification of its own.
                OnPropertyChanged("IsEnabledDownloadBtn");
            }

            #endregion
            /// <summary>
            /// True once any progress callback arrives, false again after the command finishes.
            /// </summary>
            private bool _DownloadProgress = false;
            public bool DownloadProgress
            {
                get => _DownloadProgress;
                set
                {
                    if (value != _DownloadProgress)
                    {
                        _DownloadProgress = value;
                        OnPropertyChanged("DownloadProgress");
                    }
                }
            }
        }
    }
}
