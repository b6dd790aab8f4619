/*
 * Attribute that accepts only strings and rejects the empty string unless allowEmptyStrings was
 * passed as true.
 */
using System;

namespace Bravilio.Mvvm.Model {
    internal class RequiredStringAttribute : System.Attribute {
        private bool AllowEmptyStrings { get; set; }

        public RequiredStringAttribute(bool allowEmptyStrings) {
            AllowEmptyStrings = allowEmptyStrings;
        }

        public bool IsValid(object value) {
            if (!(value is string))
                return false;
            // Only the length is checked, so whitespace-only text such as " " passes; null has
            // already failed above.
            if (!AllowEmptyStrings && (value as string).Length == 0)
                return false;
            return true;
        }

    }

}
