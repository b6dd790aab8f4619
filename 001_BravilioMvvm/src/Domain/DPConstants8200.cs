using System.Collections.Generic;

namespace Bravilio.Mvvm.Domain
{
    /// <summary>
    /// The base symbologies of an 82x reader, as bits of the symbology mask. No file gives their
    /// names or bits, so it has no members.
    /// </summary>
    public enum SYMBOLOGY : uint
    {
    }

    /// <summary>
    /// The extended symbologies of an 82x reader, as bits of the extended symbology mask. No file
    /// gives their names or bits, so it has no members.
    /// </summary>
    public enum SYMBOLOGYEX : uint
    {
    }

    /// <summary>
    /// How inserted characters reach the host: as keyboard codes or as plain bytes (HID, VCOM).
    /// </summary>
    public enum DPInsertCharCommMode
    {
        Keyboard,
        HIDNativeVCOM
    }

    /// <summary>
    /// One symbology a parsing condition can test: a bit of the base mask or of the extended one.
    /// </summary>
    public class DP8200SymbologyProp
    {
        public string SymbologyName { get; set; }

        public SYMBOLOGY? Symbology { get; set; }

        public SYMBOLOGYEX? SymbologyEx { get; set; }

        public bool IsExtendedSymbology { get; set; }
    }

    /// <summary>
    /// Tables of the data parsing rules.
    /// </summary>
    public class DPConstants
    {
        /// <summary>
        /// Special characters by name, with the two hex digits that stand for each in a rule
        /// (\xNN or %NN). No file gives the entries, so it is empty.
        /// </summary>
        public static Dictionary<string, string> DicDPSpecialChars { get; } = new Dictionary<string, string>();
    }

    /// <summary>
    /// Tables of the data parsing rules of 82x readers.
    /// </summary>
    public class DPConstants8200 : DPConstants
    {
        /// <summary>
        /// The symbologies of an 82x reader by name. No file gives the entries, so it is empty.
        /// </summary>
        public static Dictionary<string, DP8200SymbologyProp> dicDP82xSymbologies { get; } = new Dictionary<string, DP8200SymbologyProp>();
    }
}
