/*
 * Marks a member as required; IsValid accepts only a non-empty string, so null, non-string values
 * and "" all fail.
 */
using System;

namespace Bravilio.Mvvm.Model
{
    class RequiredAttribute : Attribute
    {
        public RequiredAttribute() { }
        public bool IsValid(object value)
        {
            if (value is not string)
            {
                return false;
            }

            if(string.IsNullOrEmpty(value as string))
            {
                return false;
            }

            return true;
        }
    }
}
