using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using Bravilio.Mvvm.VMDomain;

namespace Bravilio.Mvvm.ViewModel
{
    /// <summary>
    /// The choice of the configuration file the configuration tree is read from, one radio button
    /// per file; OK tells the configuration view model.
    /// </summary>
    public class ConfigFileChooserViewModel : ViewModelBase<ConfigFileChooserViewModel>
    {
        public ConfigFileChooserViewModel(List<RadioButton> configFiles)
        {
            ConfigFiles = configFiles;
            OKCommand = new RelayCommand(() => OnOK?.Invoke(this, EventArgs.Empty));
        }

        public event EventHandler OnOK;

        public List<RadioButton> ConfigFiles { get; }

        public ICommand OKCommand { get; }
    }
}
