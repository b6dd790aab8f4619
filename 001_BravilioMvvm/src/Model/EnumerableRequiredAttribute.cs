/*
 * Attribute whose IsValid<T> accepts a value only when it implements ICollection<T>; null and
 * other sequence types fail.
 */
using System;
using System.Collections.Generic;

namespace Bravilio.Mvvm.Model
{
    public class EnumerableRequiredAttribute: Attribute
    {
        public EnumerableRequiredAttribute() { }

        public bool IsValid<T>(object value) where T: class
        {
            if (!(value is ICollection<T>))
                return false;
            return true;
        }

    }

}
