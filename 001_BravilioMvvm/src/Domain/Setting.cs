/*
 * Public record of one configuration option: option and item IDs, the address/value pairs it sets,
 * and optional extra values. Inside ConfigurationManager, the name Setting refers to its private
 * nested class of the same shape instead.
 */
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using Bravilio.Mvvm.Configuration;
using Bravilio.Mvvm.ViewModel;

namespace Bravilio.Mvvm.Domain
{
    public sealed class Setting
    {
        public string OptionID;
        public string ItemID;
        public List<SettingAddrNValues> AddrNValues;
        public List<SettingValue> AdditionalValues;

        public Setting(string optionID, string itemID, List<SettingAddrNValues> addrNValues, List<SettingValue> additionalValues)
        {
            this.OptionID = optionID;
            this.ItemID = itemID;
            this.AddrNValues = addrNValues;
            this.AdditionalValues = additionalValues;
        }
    }
}
