/*
 * Formats a byte count as a short, readable size using powers of 1024 and the suffixes from bytes
 * up to YB.
 */
using System;
using System.Windows;

namespace Bravilio.Mvvm.Domain
{
    public class FileSizesFormatString
    {
        static readonly string[] SizeSuffixes = { "bytes", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };

        public static string SizeSuffix(Int64 value, int decimalPlaces = 1)
        {
            if (decimalPlaces < 0) { throw new ArgumentOutOfRangeException("decimalPlaces"); }
            if (value < 0) { return "-" + SizeSuffix(-value); }
            if (value == 0) { return string.Format("{0:n" + decimalPlaces + "} bytes", 0); }

            // mag is the floor of the base-1024 logarithm and indexes SizeSuffixes, e.g. 1536
            // gives 1 and prints "1.5 KB".
            int mag = (int)Math.Log(value, 1024);
            decimal adjustedSize = (decimal)value / (1L << (mag * 10));

            // make adjustment when the value is large enough that
            // it would round up to 1000 or more
            if (Math.Round(adjustedSize, decimalPlaces) >= 1000)
            {
                // E.g. 1048570 bytes is 1023.99 KB, which would round to 1024.0, so it is shown as
                // 1.0 MB instead.
                mag += 1;
                adjustedSize /= 1024;
            }

            return string.Format("{0:n" + decimalPlaces + "} {1}",
                adjustedSize,
                SizeSuffixes[mag]);
        }
    }
}
