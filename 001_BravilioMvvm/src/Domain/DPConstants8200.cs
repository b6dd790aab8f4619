using System.Collections.Generic;
using System.Linq;

namespace Bravilio.Mvvm.Domain
{
    /// <summary>
    /// The base symbologies of an 82x reader, as bits of the symbology mask. Their names and bits
    /// are not part of the project, so it has no members (see the README).
    /// </summary>
    public enum SYMBOLOGY : uint
    {
    }

    /// <summary>
    /// The extended symbologies of an 82x reader, as bits of the extended symbology mask. Their names
    /// and bits are not part of the project, so it has no members (see the README).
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
    /// Where characters are inserted into the barcode.
    /// </summary>
    public enum DPInsertCharInBarcodeTypes
    {
        StartOfBarcode,
        EndOfBarcode,
        SpecificPos
    }

    /// <summary>
    /// What a parsing condition tests.
    /// </summary>
    public enum DPConditionTypes
    {
        Symbology8200,
        SimpleParsingCondSymbology82X
    }

    /// <summary>
    /// The operations of a parsing rule. No code names one, so it has no members.
    /// </summary>
    public enum DPOperationTypes
    {
    }

    /// <summary>
    /// The kinds of barcode length condition. No code names one, so it has no members.
    /// </summary>
    public enum DPBarcodeLenTypes
    {
    }

    /// <summary>
    /// The kinds of barcode data condition. No code names one, so it has no members.
    /// </summary>
    public enum DPBarcodeDataTypes
    {
    }

    /// <summary>
    /// The data formatting operations of a simple parsing rule.
    /// </summary>
    public enum SPDfOperationTypes
    {
        InsertPrefix,
        InsertSuffix,
        InsertCharacterInBarcode
    }

    /// <summary>
    /// The special operations of a simple parsing rule. No code names one, so it has no members.
    /// </summary>
    public enum SPSmOperationTypes
    {
    }

    /// <summary>
    /// Where the AIM identifier is inserted, relative to the prefix.
    /// </summary>
    public enum SPDfInsertAimIdTypes
    {
        BeforePrefix,
        AfterPrefix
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
        /// (\xNN or %NN). Its entries are not part of the project, so it is empty (see the README).
        /// </summary>
        public static Dictionary<string, string> DicDPSpecialChars { get; } = new Dictionary<string, string>();
    }

    /// <summary>
    /// Tables of the data parsing rules of 82x readers.
    /// </summary>
    public class DPConstants8200 : DPConstants
    {
        /// <summary>
        /// The symbologies of an 82x reader by name. Its entries are not part of the project, so it is
        /// empty (see the README).
        /// </summary>
        public static Dictionary<string, DP8200SymbologyProp> dicDP82xSymbologies { get; } = new Dictionary<string, DP8200SymbologyProp>();
    }

    /// <summary>
    /// Helpers of the simple parsing rules.
    /// </summary>
    public static class SimpleParsingUtility
    {
        /// <summary>
        /// The symbologies whose bits are set in the two masks; all of them when both masks have
        /// every bit set.
        /// </summary>
        public static Dictionary<string, DP8200SymbologyProp> CreateSymbologyPropDictionaryFromSymbValues(uint symbValue, uint symbExValue, out bool isAllSymbologies)
        {
            isAllSymbologies = symbValue == uint.MaxValue && symbExValue == uint.MaxValue;
            return DPConstants8200.dicDP82xSymbologies
                .Where(entry => entry.Value.IsExtendedSymbology
                    ? entry.Value.SymbologyEx.HasValue && (symbExValue & (uint)entry.Value.SymbologyEx) != 0
                    : entry.Value.Symbology.HasValue && (symbValue & (uint)entry.Value.Symbology) != 0)
                .ToDictionary(entry => entry.Key, entry => entry.Value);
        }
    }
}
