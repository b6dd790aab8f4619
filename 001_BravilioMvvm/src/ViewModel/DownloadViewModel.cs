namespace Bravilio.Mvvm.ViewModel
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Bravilio.Mvvm.Domain;

    /// <summary>
    /// The reader view: the selected reader, and in multi-reader mode the other readers checked with
    /// it.
    /// </summary>
    public class DownloadViewModel : ViewModelBase<DownloadViewModel>
    {
        private readonly CodeDeviceViewModel codeDeviceViewModel;
        private CodeDevice currentDevice;
        private bool singleReaderMode = true;
        private int multiSelectedDeviceCount;
        private string downloadFileName = string.Empty;

        public DownloadViewModel(CodeDeviceViewModel codeDeviceViewModel, IDLGService dlgService)
        {
            this.codeDeviceViewModel = codeDeviceViewModel;
            this.codeDeviceViewModel.DeviceSelectionPropertyChanged += this.DeviceSelectionChanged;
        }

        /// <summary>
        /// Gets the selected reader.
        /// </summary>
        public CodeDevice CurrentDevice
        {
            get
            {
                return this.currentDevice;
            }

            private set
            {
                this.currentDevice = value;
                this.OnPropertyChanged("CurrentDevice");
            }
        }

        /// <summary>
        /// Gets the readers the view works on: the selected one, and in multi-reader mode the
        /// checked ones.
        /// </summary>
        public List<CodeDevice> CurrentDevices { get; } = new List<CodeDevice>();

        /// <summary>
        /// Gets or sets a value indicating whether the view works on one reader. In multi-reader mode
        /// the readers of the selected reader's model are checked.
        /// </summary>
        public bool SingleReaderMode
        {
            get
            {
                return this.singleReaderMode;
            }

            set
            {
                this.singleReaderMode = value;
                if (value)
                {
                    CodeDeviceViewModel.SetSingleReaderMode();
                }
                else
                {
                    CodeDeviceViewModel.SetMultiReaderMode();
                }

                this.codeDeviceViewModel.UpdateDeviceSelection(value);
                this.UpdateCurrentDevices();
                this.OnPropertyChanged("SingleReaderMode");
            }
        }

        /// <summary>
        /// Gets or sets the number of readers selected in the main window's reader list.
        /// </summary>
        public int MultiSelectedDeviceCount
        {
            get
            {
                return this.multiSelectedDeviceCount;
            }

            set
            {
                this.multiSelectedDeviceCount = value;
                this.OnPropertyChanged("MultiSelectedDeviceCount");
            }
        }

        /// <summary>
        /// Gets or sets the file to download into the readers.
        /// </summary>
        public string FD_DownloadFileName
        {
            get
            {
                return this.downloadFileName;
            }

            set
            {
                this.downloadFileName = value;
                this.OnPropertyChanged("FD_DownloadFileName");
            }
        }

        private void DeviceSelectionChanged(object sender, PropertyChangedEventArgs e)
        {
            this.CurrentDevice = sender as CodeDevice;
            this.UpdateCurrentDevices();
        }

        private void UpdateCurrentDevices()
        {
            this.CurrentDevices.Clear();
            if (this.CurrentDevice != null)
            {
                this.CurrentDevices.Add(this.CurrentDevice);
            }

            if (!this.SingleReaderMode)
            {
                this.CurrentDevices.AddRange(this.codeDeviceViewModel.CodeDeviceCommInterfaceList.OfType<CodeDevice>()
                    .Where(device => device != this.CurrentDevice && device.IsChecked));
            }
        }
    }
}
