namespace Bravilio.Mvvm.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Input;
    using Bravilio.Mvvm.Domain;
    using Bravilio.Mvvm.VMDomain;
    using Microsoft.Win32;
    using ResourceLibrary;

    /// <summary>
    /// The file browser: the files on the selected reader, copied to the computer or erased.
    /// </summary>
    public class FileBrowserTabViewModel : ViewModelBase<FileBrowserTabViewModel>
    {
        private readonly CodeDeviceViewModel codeDeviceViewModel;
        private readonly IDLGService dlgService;
        private readonly ModelFileBrowsingOperation browsingOperation;
        private readonly object fileListLock = new object();

        public FileBrowserTabViewModel(CodeDeviceViewModel codeDeviceViewModel, IDLGService dlgService, Window owner)
        {
            this.codeDeviceViewModel = codeDeviceViewModel;
            this.dlgService = dlgService;
            this.browsingOperation = new ModelFileBrowsingOperation(codeDeviceViewModel.CurrentDevice, owner);
            this.UploadCommand = new RelayCommand(async () => await this.UploadSelectedFiles(), () => this.ListOfSelectedItems.Count > 0);
            this.EraseCommand = new RelayCommand(this.EraseSelectedFiles, () => this.ListOfSelectedItems.Count > 0);
            this.RefreshCommand = new RelayCommand(this.RefreshFileList);

            // A reader change refreshes the list from the pool thread that rebuilds the reader list.
            BindingOperations.EnableCollectionSynchronization(this.FileList, this.fileListLock);
        }

        /// <summary>
        /// Gets the files on the reader.
        /// </summary>
        public ObservableCollection<UploadFileListItem> FileList { get; } = new ObservableCollection<UploadFileListItem>();

        /// <summary>
        /// Gets or sets the files selected in the list.
        /// </summary>
        public List<UploadFileListItem> ListOfSelectedItems { get; set; } = new List<UploadFileListItem>();

        /// <summary>
        /// Gets the command that copies the selected files from the reader to a folder.
        /// </summary>
        public ICommand UploadCommand { get; }

        /// <summary>
        /// Gets the command that erases the selected files from the reader.
        /// </summary>
        public ICommand EraseCommand { get; }

        /// <summary>
        /// Gets the command that reads the file list again.
        /// </summary>
        public ICommand RefreshCommand { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the reader's system files are listed too; the
        /// choice is kept in the user settings.
        /// </summary>
        public bool ShowAllFiles
        {
            get
            {
                return AppSettings.Default.UploadShowAllFiles;
            }

            set
            {
                AppSettings.Default.UploadShowAllFiles = value;
                AppSettings.Default.Save();
                this.OnPropertyChanged("ShowAllFiles");
                this.RefreshFileList();
            }
        }

        /// <summary>
        /// Gets the state of the last file operation.
        /// </summary>
        public string StatusText => this.browsingOperation.AppStateLabel;

        /// <summary>
        /// Reads the file list of the selected reader; without a reader the list is empty.
        /// </summary>
        public void RefreshFileList()
        {
            lock (this.fileListLock)
            {
                this.FileList.Clear();
                CodeDevice device = this.codeDeviceViewModel.CurrentDevice;
                if (device == null)
                {
                    this.SetStatus(string.Empty);
                    return;
                }

                try
                {
                    foreach (UploadFileListItem item in device.GetFileList(this.ShowAllFiles))
                    {
                        this.FileList.Add(item);
                    }

                    this.SetStatus($"{this.FileList.Count} files on {device.DeviceName}");
                }
                catch (CodeDevice.CodeDeviceException exception)
                {
                    this.SetStatus(exception.ErrorContent);
                }
            }
        }

        /// <summary>
        /// Gets the main window's view model while this view is shown, otherwise null.
        /// </summary>
        public CodeDeviceViewModel GetCurrentCodeDeviceViewModel()
        {
            return this.codeDeviceViewModel.CurrentViewModel == this ? this.codeDeviceViewModel : null;
        }

        private async Task UploadSelectedFiles()
        {
            CodeDevice device = this.codeDeviceViewModel.CurrentDevice;
            var folderDialog = new OpenFolderDialog { InitialDirectory = AppSettings.Default.UploadFileDirectory };
            if (device == null || folderDialog.ShowDialog() != true)
            {
                return;
            }

            AppSettings.Default.UploadFileDirectory = folderDialog.FolderName;
            AppSettings.Default.Save();
            var workItem = new UploadFileWorkItem(device, this.ListOfSelectedItems.Select(item => item.FileName).ToList(), folderDialog.FolderName);
            try
            {
                await device.UploadFiles(workItem);
                this.SetStatus($"{workItem.FileNames.Count} files copied to {workItem.TargetLocation}");
            }
            catch (CodeDevice.CodeDeviceException exception)
            {
                this.SetStatus(exception.ErrorContent);
                this.dlgService.Show(exception.ErrorContent, MessageBoxButton.OK);
            }
        }

        private void EraseSelectedFiles()
        {
            CodeDevice device = this.codeDeviceViewModel.CurrentDevice;
            if (device == null)
            {
                return;
            }

            try
            {
                foreach (UploadFileListItem item in this.ListOfSelectedItems)
                {
                    device.EraseFile(item.FileName);
                }
            }
            catch (CodeDevice.CodeDeviceException exception)
            {
                this.dlgService.Show(exception.ErrorContent, MessageBoxButton.OK);
            }

            this.RefreshFileList();
        }

        private void SetStatus(string status)
        {
            this.browsingOperation.UpdateWithBuilder(new StringBuilder(status));
            this.OnPropertyChanged("StatusText");
        }
    }
}
