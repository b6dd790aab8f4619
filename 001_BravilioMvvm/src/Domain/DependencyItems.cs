/*
 * Bundles an item with its named lists of dependency sub-settings, a dependency type, a hidden
 * flag and a containing control. Two fields are wrapped by properties that read and write those
 * same fields, so both access paths see one value.
 */
using System.Windows.Controls;
using System.Collections.Generic;
using Bravilio.Mvvm.Configuration;
using ConfigDependencyType = Bravilio.Mvvm.Domain.ConfigurationFactory.DependentPropertyType;

namespace Bravilio.Mvvm.Domain
{
    internal class DependencyItems
    {
        internal object DependentItem;
        /// <summary>
        /// Keys are names, and each maps to a list of sub-settings.
        /// </summary>
        internal Dictionary<string, List<DependencySubSetting>> nameAndDependencies;
        internal ConfigDependencyType dependentType;
        internal bool Hidden;
        /// <summary>
        /// Typed as Control, so any control type is accepted.
        /// </summary>
        internal Control GroupBox;

        public DependencyItems(object dependentItem, 
            Dictionary<string, List<DependencySubSetting>> nameAndDependencies, 
            ConfigDependencyType dependentType, 
            bool hidden,
            Control groupBox)
        {
            DependentItem = dependentItem;
            // Assigning through the properties stores into the lowercase fields declared above.
            NameAndDependencies = nameAndDependencies;
            DependentType = dependentType;
            Hidden = hidden;
            GroupBox = groupBox;
        }

        internal ConfigDependencyType DependentType { get => dependentType; set => dependentType = value; }
        internal Dictionary<string, List<DependencySubSetting>> NameAndDependencies { get => nameAndDependencies; set => nameAndDependencies = value; }
    }
}
