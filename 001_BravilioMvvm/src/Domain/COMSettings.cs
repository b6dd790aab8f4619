using System.Globalization;

namespace Bravilio.Mvvm.Domain
{
    /// <summary>
    /// Serial port settings in the form "baud,data bits,parity,stop bits", such as "115200,8,N,1".
    /// Parts that are missing or unreadable take those values.
    /// </summary>
    public class COMSettings
    {
        public COMSettings(string settings)
        {
            string[] parts = (settings ?? string.Empty).Split(',');
            BaudRate = ReadNumber(parts, 0, 115200);
            DataBits = ReadNumber(parts, 1, 8);
            Parity = parts.Length > 2 && parts[2].Trim().Length == 1 && "NOEMS".Contains(parts[2].Trim().ToUpperInvariant())
                ? char.ToUpperInvariant(parts[2].Trim()[0])
                : 'N';
            StopBits = ReadNumber(parts, 3, 1);
        }

        public int BaudRate { get; }

        public int DataBits { get; }

        /// <summary>
        /// N(one), O(dd), E(ven), M(ark) or S(pace).
        /// </summary>
        public char Parity { get; }

        public int StopBits { get; }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", BaudRate, DataBits, Parity, StopBits);
        }

        private static int ReadNumber(string[] parts, int index, int defaultValue)
        {
            return parts.Length > index && int.TryParse(parts[index].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) && value > 0
                ? value
                : defaultValue;
        }
    }
}
