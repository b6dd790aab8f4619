/*
 * Pairs a value string with a command character string; both fields stay publicly writable.
 */
namespace Bravilio.Mvvm.Domain
{
    public class RegValues
    {
        public string Value;
        public string CommandChar;

        public RegValues(string value, string commandChar)
        {
            Value = value;
            CommandChar = commandChar;
        }
    }
}
