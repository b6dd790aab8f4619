/*
 * Holds a named string setting that can be cloned.
 */
using System;

namespace Bravilio.Mvvm.Domain
{
    public class SettingValue : ICloneable
    {
        public string Name;
        public string Value;

        /// <summary>
        /// Strings are immutable, so the copy shares no changeable state.
        /// </summary>
        public object Clone()
        {
            return new SettingValue(Name, Value);
        }

        public SettingValue(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }
}
