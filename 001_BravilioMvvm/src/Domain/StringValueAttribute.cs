using System;

namespace Bravilio.Mvvm.Domain
{
    /// <summary>
    /// A display text for an enum value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class StringValueAttribute : Attribute
    {
        public StringValueAttribute(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }
}
