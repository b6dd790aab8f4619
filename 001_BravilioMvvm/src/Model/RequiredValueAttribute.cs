/*
 * Attribute whose IsValid<T> fails only when the value is the Type object for T itself; any other
 * value, null included, passes.
 */
using System;

namespace Bravilio.Mvvm.Model
{
    public class RequiredValueAttribute : Attribute
    {

        public RequiredValueAttribute() { }

        public bool IsValid<T>(object value) where T: class
        {
            if (value == (object)typeof(T))
                return false;
            return true;
        }

    }

}
