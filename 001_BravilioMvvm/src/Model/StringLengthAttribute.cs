/*
 * Attribute that accepts strings whose length lies within inclusive bounds; the minimum defaults
 * to 1.
 */
using System;

namespace Bravilio.Mvvm.Model
{
    public class StringLengthAttribute : System.Attribute
    {
        private int maxValue;
        /// <summary>
        /// This default of 1 makes the one-argument form reject the empty string.
        /// </summary>
        private int minValue = 1;

        public StringLengthAttribute(int maximumLength)
        {
            maxValue = maximumLength;
        }

        /// <summary>
        /// The maximum comes first, then the minimum.
        /// </summary>
        public StringLengthAttribute(int maximumLength, int minimumLength)
        {
            maxValue = maximumLength;
            minValue = minimumLength;
        }

        public bool IsValid(object value)
        {
            if (!(value is string))
                return false;

            // With (5), "abcde" passes here, while "abcdef" and "" fall through and fail below.
            if (value is string && (value as string).Length <= maxValue && (value as string).Length >= minValue)
                return true;

            if ((value as string).Length > maxValue || (value as string).Length < minValue)
                return false;
            return true;
        }
    }
}
