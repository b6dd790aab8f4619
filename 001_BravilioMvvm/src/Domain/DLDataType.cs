/*
 * Provides string helpers for data formatting. They check ASCII delimiter codes, wrap and unwrap
 * values in angle brackets or brackets, look up dictionary keys by value and convert between hex
 * and binary text. StringList swaps matching entries in place. DLListItem pairs a format with a
 * configuration string and shows the format as its text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Bravilio.Mvvm.Domain
{
    public static class DLUtility
    {
        public static bool IsValidASCIIDelimiter(string text)
        {
            // Accepts a decimal number from 0 to 127 with no leading zeros: "7", "42" and "127"
            // pass, but "007", "128" and "" fail.
            Regex intOnly = new Regex("^([0-9]|[1-9][0-9]|1[01][0-9]|12[0-7])$");

            //do the test
            return intOnly.IsMatch(text);
        }

        public static string FormatElementData(string data)
        {
            return "<" + data + ">";
        }

        public static string FormatSubElementData(string data)
        {
            return " (" + data + ")";
        }

        public static string ParseFormatElementData(string data)
        {
            // All leading '<' and trailing '>' are stripped, so "<<x>>" gives "x".
            data = data.TrimStart('<');
            data = data.TrimEnd('>');

            return data;
        }

        /// <summary>
        /// The match ignores case, and surrounding angle brackets are stripped first. A call
        /// written as DLUtility.GetKey on a string dictionary picks this overload over the generic
        /// one. When nothing matches, the result is "".
        /// </summary>
        public static string GetKey(Dictionary<string, string> dicCollections, string value)
        {
            value = value.TrimStart('<');
            value = value.TrimEnd('>');
            foreach (KeyValuePair<string, string> keyValuePair in dicCollections)
            {
                if (string.Compare(keyValuePair.Value, value, true) == 0)
                {
                    return keyValuePair.Key;
                }
            }

            return "";
        }

        public static byte GetKey(Dictionary<byte, string> dicCollections, string value)
        {
            value = value.TrimStart('<');
            value = value.TrimEnd('>');
            foreach (KeyValuePair<byte, string> keyValuePair in dicCollections)
            {
                // This match is case-sensitive, and 0 is returned when no value matches.
                if (keyValuePair.Value.CompareTo(value) == 0)
                {
                    return keyValuePair.Key;
                }
            }

            return 0;
        }
        /// <summary>
        /// Reverse lookup: the key of the first entry holding the value, or the default key when
        /// none does.
        /// </summary>
        public static TKey GetKey<TKey, TValue>(this Dictionary<TKey, TValue> dicCollections, TValue value)
        {
            // Called as dict.GetKey(value) with extension syntax, only this overload applies. It
            // then matches the value exactly, with no bracket trimming.
            return dicCollections.FirstOrDefault(pair => EqualityComparer<TValue>.Default.Equals(pair.Value, value)).Key;
        }

        public static string HexToBinary(string hexvalue)
        {
            try
            {
                // "1F" gives 31, then "11111". Text that is not valid hex, or that is too long for
                // an int, gives an empty string.
                return Convert.ToString(Convert.ToInt32(hexvalue, 16), 2);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public static string BinaryToHex(string binvalue)
        {
            try
            {
                // "1010" gives 10, then "A". Invalid binary text gives an empty string.
                int value = Convert.ToInt32(binvalue, 2);
                return value.ToString("X");
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
    public class StringList : List<string>
    {
        //Regular List<string> with one additional function
        //Replace - replaces existing string with new
        public void Replace(string OldValue, string NewValue)
        {
            StringList tmpList = this;
            for (int i = 0; i < Count; i++)
            {
                // Only entries equal to OldValue as a whole change, so "ab" is left alone when "a"
                // is replaced.
                if (tmpList[i].CompareTo(OldValue) == 0)
                {
                    tmpList[i] = tmpList[i].Replace(OldValue, NewValue);
                }
            }
        }
    }
    /// <summary>
    /// A single item in the selected list for CR.NET
    /// </summary>
    public class DLListItem
    {

        public string ConfigFormat { get; set; }
        public string ConfigString { get; set; }

        public override string ToString()
        {
            // List controls show the format text because of this override.
            return ConfigFormat;
        }
    }
}
