/*
 * Holds one dependency of a configuration setting, an address and the values it depends on;
 * ConfigurationFactory.GetSettingsFromReaderViaViewModel copies each into a DependentPropertyItem.
 */
using Bravilio.Mvvm.Configuration;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using Bravilio.Mvvm.ViewModel;

namespace Bravilio.Mvvm.Domain
{
    public class DependencySubSetting
    {
        public string Address;
        public List<SettingValue> DependentValue;

        public DependencySubSetting(string address, List<SettingValue> dependentValue)
        {
            this.Address = address;
            this.DependentValue = dependentValue;
        }

    }
}
