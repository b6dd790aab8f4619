/*
 * Attribute that checks a boxed int against inclusive bounds set at construction; with (1, 10),
 * both 1 and 10 pass and 11 fails.
 */
using System;

namespace Bravilio.Mvvm.Model
{
    public class RangeAttribute : System.Attribute
    {
        private int min;
        private int max;

        public RangeAttribute(int minimum, int maximum)
        {
            min = minimum;
            max = maximum;
        }

        public bool IsValid(object value)
        {
            // Null and other numeric types, such as a boxed long, fail here.
            if (!(value is int))
                return false;

            if ((int)value < min)
                return false;

            if ((int)value > max)
                return false;

            return true;
        }
    }
}
