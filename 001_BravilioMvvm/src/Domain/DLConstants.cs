/*
 * Fixed values shared by the rest of the program: integer bounds for special index ranges, command
 * strings, and lookup tables. The tables map three-digit field codes, control bytes and keyboard
 * indexes to display text, and map one-digit sub-element codes to option labels. All members are
 * static, so the tables are built once, when the class is first touched, and every caller shares
 * them. Two arrays mark the field codes that have sub-elements or format types. Each code they
 * list is also a key in one of the three field dictionaries, so a membership test and a name
 * lookup always agree.
 */
using ResourceLibrary;
using ResourceLibrary.LocalResources;
using System.Collections.Generic;

namespace Bravilio.Mvvm.Domain
{
    public class DLConstants
    {
        /// <summary>
        /// 800 lies outside both the keyboard index range 704–739 and the 950–959 range below.
        /// </summary>
        public const int DelimiterIndex = 800;
        /// <summary>
        /// This is a one-character string, not a char, so string methods take it directly.
        /// </summary>
        public const string CommentSectionChar = ";";

        /// <summary>
        /// These are the edges of the control bytes in dicNonPrintableCodes. Every value from 0 to
        /// 31 (0x1F) is listed there, and 127 (0x7F) is the only one above that. A byte has an
        /// entry exactly when it is &lt;= 31 or == 127.
        /// </summary>
        public const int NonPrintableCharEnd = 31;
        public const int NonPrintableCharDEL = 127;

        /// <summary>
        /// Both bounds are inclusive, so the range holds ten IDs, 950 through 959.
        /// </summary>
        public const int DelayTimeIDStart = 950;
        public const int DelayTimeIDEnd = 959;

        // Delete Parse Files
        public const string CmdDeleteParseFiles = "9*.parse";

        // Refresh the Decoder
        public const string CmdRefreshDecoder = "HDp";

        // Barcode Advanced Settings
        public const string CmdAdvStngsSetRegistry = "CO(2b4)";
        /// <summary>
        /// Each suffixed command is written out as its own literal rather than built from its base
        /// string. Changing "CQ(2b4)" or "CO(2b4)" does not change "CQ(2b4)7" or "CO(2b4)1".
        /// </summary>
        public const string CmdAdvStngsClearRegistry = "CQ(2b4)";
        public const string CmdAdvStngsClearAllRegistry = "CQ(2b4)7";
        public const string CmdAdvStngsEnableAamva = "CO(2b4)1";
        public const string CmdGetAdvStngs = "G(2b4)";


        // the internal Index for Keyboard functions.
        public const int KeyboarCharStartIndex = 704;

        /// <summary>
        /// 704 and 739 are the first and last keys of dicKeyboardChars, and each of the 36 indexes
        /// in between has an entry. Those keys are strings, so an int index must become its decimal
        /// text first; for example, 711 becomes "711" and looks up "Enter".
        /// </summary>
        public const int KeyboarCharEndIndex = 739;

        /// <summary>
        /// Field codes are zero-padded three-digit strings, so a lookup needs "030", not "30". The
        /// entries are not in numeric order, since 040–042 come last. No key here also appears in
        /// dicDriverLicenseFields or dicMilitaryIDFields. The display names are read from the
        /// resource class once, during static initialization, so later changes to those resource
        /// values are not seen here.
        /// </summary>
        public static Dictionary<string, string> dicPersonalFields = new Dictionary<string, string>
        {
            {"030",DLDefinedFieldsRes.DLDefinedField030},
            {"031",DLDefinedFieldsRes.DLDefinedField031},
            {"032",DLDefinedFieldsRes.DLDefinedField032},
            {"033",DLDefinedFieldsRes.DLDefinedField033},
            {"034",DLDefinedFieldsRes.DLDefinedField034},
            {"035",DLDefinedFieldsRes.DLDefinedField035},
            {"036",DLDefinedFieldsRes.DLDefinedField036},
            {"037",DLDefinedFieldsRes.DLDefinedField037},
            {"064",DLDefinedFieldsRes.DLDefinedField064},
            {"065",DLDefinedFieldsRes.DLDefinedField065},
            {"066",DLDefinedFieldsRes.DLDefinedField066},
            {"067",DLDefinedFieldsRes.DLDefinedField067},
            {"068",DLDefinedFieldsRes.DLDefinedField068},
            {"069",DLDefinedFieldsRes.DLDefinedField069},
            {"070",DLDefinedFieldsRes.DLDefinedField070},
            {"077",DLDefinedFieldsRes.DLDefinedField077},
            {"040",DLDefinedFieldsRes.DLDefinedField040},
            {"041",DLDefinedFieldsRes.DLDefinedField041},
            {"042",DLDefinedFieldsRes.DLDefinedField042},
        };

        /// <summary>
        /// This table holds 64 codes. Each collection initializer here calls Add, so adding a key
        /// that is already present throws during static initialization. Any later use of the class
        /// then fails with a TypeInitializationException, and the same holds for every dictionary
        /// in this class.
        /// </summary>
        public static Dictionary<string, string> dicDriverLicenseFields = new Dictionary<string, string>
        {
            {"000",DLDefinedFieldsRes.DLDefinedField000},
            {"001",DLDefinedFieldsRes.DLDefinedField001},
            {"002",DLDefinedFieldsRes.DLDefinedField002},
            {"003",DLDefinedFieldsRes.DLDefinedField003},
            {"004",DLDefinedFieldsRes.DLDefinedField004},
            {"007",DLDefinedFieldsRes.DLDefinedField007},
            {"060",DLDefinedFieldsRes.DLDefinedField060},
            {"038",DLDefinedFieldsRes.DLDefinedField038},
            {"039",DLDefinedFieldsRes.DLDefinedField039},
            {"071",DLDefinedFieldsRes.DLDefinedField071},
            {"072",DLDefinedFieldsRes.DLDefinedField072},
            {"073",DLDefinedFieldsRes.DLDefinedField073},
            {"074",DLDefinedFieldsRes.DLDefinedField074},
            {"075",DLDefinedFieldsRes.DLDefinedField075},
            {"076",DLDefinedFieldsRes.DLDefinedField076},
            {"078",DLDefinedFieldsRes.DLDefinedField078},
            {"079",DLDefinedFieldsRes.DLDefinedField079},
            {"080",DLDefinedFieldsRes.DLDefinedField080},
            {"061",DLDefinedFieldsRes.DLDefinedField061},
            {"062",DLDefinedFieldsRes.DLDefinedField062},
            {"063",DLDefinedFieldsRes.DLDefinedField063},
            {"081",DLDefinedFieldsRes.DLDefinedField081},
            {"082",DLDefinedFieldsRes.DLDefinedField082},
            {"083",DLDefinedFieldsRes.DLDefinedField083},
            {"084",DLDefinedFieldsRes.DLDefinedField084},
            {"085",DLDefinedFieldsRes.DLDefinedField085},
            {"086",DLDefinedFieldsRes.DLDefinedField086},
            {"087",DLDefinedFieldsRes.DLDefinedField087},
            {"088",DLDefinedFieldsRes.DLDefinedField088},
            {"089",DLDefinedFieldsRes.DLDefinedField089},
            {"090",DLDefinedFieldsRes.DLDefinedField090},
            {"091",DLDefinedFieldsRes.DLDefinedField091},
            {"092",DLDefinedFieldsRes.DLDefinedField092},
            {"093",DLDefinedFieldsRes.DLDefinedField093},
            {"094",DLDefinedFieldsRes.DLDefinedField094},
            {"095",DLDefinedFieldsRes.DLDefinedField095},
            {"096",DLDefinedFieldsRes.DLDefinedField096},
            {"097",DLDefinedFieldsRes.DLDefinedField097},
            {"098",DLDefinedFieldsRes.DLDefinedField098},
            {"099",DLDefinedFieldsRes.DLDefinedField099},
            {"100",DLDefinedFieldsRes.DLDefinedField100},
            {"101",DLDefinedFieldsRes.DLDefinedField101},
            {"102",DLDefinedFieldsRes.DLDefinedField102},
            {"103",DLDefinedFieldsRes.DLDefinedField103},
            {"104",DLDefinedFieldsRes.DLDefinedField104},
            {"105",DLDefinedFieldsRes.DLDefinedField105},
            {"106",DLDefinedFieldsRes.DLDefinedField106},
            {"107",DLDefinedFieldsRes.DLDefinedField107},
            {"108",DLDefinedFieldsRes.DLDefinedField108},
            {"109",DLDefinedFieldsRes.DLDefinedField109},
            {"110",DLDefinedFieldsRes.DLDefinedField110},
            {"111",DLDefinedFieldsRes.DLDefinedField111},
            {"112",DLDefinedFieldsRes.DLDefinedField112},
            {"113",DLDefinedFieldsRes.DLDefinedField113},
            {"114",DLDefinedFieldsRes.DLDefinedField114},
            {"115",DLDefinedFieldsRes.DLDefinedField115},
            {"116",DLDefinedFieldsRes.DLDefinedField116},
            {"117",DLDefinedFieldsRes.DLDefinedField117},
            {"118",DLDefinedFieldsRes.DLDefinedField118},
            {"119",DLDefinedFieldsRes.DLDefinedField119},
            {"120",DLDefinedFieldsRes.DLDefinedField120},
            {"121",DLDefinedFieldsRes.DLDefinedField121},
            {"122",DLDefinedFieldsRes.DLDefinedField122},
            {"123",DLDefinedFieldsRes.DLDefinedField123}
        };

        /// <summary>
        /// Holds 005, 006 and the unbroken run 150–178, 31 codes in all.
        /// </summary>
        public static Dictionary<string, string> dicMilitaryIDFields = new Dictionary<string, string>
        {
            {"005",DLDefinedFieldsRes.DLDefinedField005},
            {"006",DLDefinedFieldsRes.DLDefinedField006},
            {"150",DLDefinedFieldsRes.DLDefinedField150},
            {"151",DLDefinedFieldsRes.DLDefinedField151},
            {"152",DLDefinedFieldsRes.DLDefinedField152},
            {"153",DLDefinedFieldsRes.DLDefinedField153},
            {"154",DLDefinedFieldsRes.DLDefinedField154},
            {"155",DLDefinedFieldsRes.DLDefinedField155},
            {"156",DLDefinedFieldsRes.DLDefinedField156},
            {"157",DLDefinedFieldsRes.DLDefinedField157},
            {"158",DLDefinedFieldsRes.DLDefinedField158},
            {"159",DLDefinedFieldsRes.DLDefinedField159},
            {"160",DLDefinedFieldsRes.DLDefinedField160},
            {"161",DLDefinedFieldsRes.DLDefinedField161},
            {"162",DLDefinedFieldsRes.DLDefinedField162},
            {"163",DLDefinedFieldsRes.DLDefinedField163},
            {"164",DLDefinedFieldsRes.DLDefinedField164},
            {"165",DLDefinedFieldsRes.DLDefinedField165},
            {"166",DLDefinedFieldsRes.DLDefinedField166},
            {"167",DLDefinedFieldsRes.DLDefinedField167},
            {"168",DLDefinedFieldsRes.DLDefinedField168},
            {"169",DLDefinedFieldsRes.DLDefinedField169},
            {"170",DLDefinedFieldsRes.DLDefinedField170},
            {"171",DLDefinedFieldsRes.DLDefinedField171},
            {"172",DLDefinedFieldsRes.DLDefinedField172},
            {"173",DLDefinedFieldsRes.DLDefinedField173},
            {"174",DLDefinedFieldsRes.DLDefinedField174},
            {"175",DLDefinedFieldsRes.DLDefinedField175},
            {"176",DLDefinedFieldsRes.DLDefinedField176},
            {"177",DLDefinedFieldsRes.DLDefinedField177},
            {"178",DLDefinedFieldsRes.DLDefinedField178},
        };


        /// <summary>
        /// Keys are bytes, not strings. The table covers 0x00–0x1F and 0x7F, 33 entries in all,
        /// using the ASCII control mnemonics, except that 0x00 is written "NULL". Other bytes have
        /// no entry, so an indexer lookup on them throws. Use TryGetValue or check the
        /// NonPrintableChar bounds first.
        /// </summary>
        public static Dictionary<byte, string> dicNonPrintableCodes = new Dictionary<byte, string>
        {
            {0x00, "NULL"},
            {0x01, "SOH"},
            {0x02, "STX"},
            {0x03, "ETX"},
            {0x04, "EOT"},
            {0x05, "ENQ"},
            {0x06, "ACK"},
            {0x07, "BEL"},
            {0x08, "BS"},
            {0x09, "TAB"},
            {0x0A, "LF"},
            {0x0B, "VT"},
            {0x0C, "FF"},
            {0x0D, "CR"},
            {0x0E, "SO"},
            {0x0F, "SI"},
            {0x10, "DLE"},
            {0x11, "DC1"},
            {0x12, "DC2"},
            {0x13, "DC3"},
            {0x14, "DC4"},
            {0x15, "NAK"},
            {0x16, "SYN"},
            {0x17, "ETB"},
            {0x18, "CAN"},
            {0x19, "EM"},
            {0x1A, "SUB"},
            {0x1B, "ESC"},
            {0x1C, "FS"},
            {0x1D, "GS"},
            {0x1E, "RS"},
            {0x1F, "US"},
            {0x7F, "DEL"}
        };


        /// <summary>
        /// The 36 entries run in index order: 704–707 are arrows, 708–717 are editing and
        /// navigation keys, 718–727 are the digits 0–9 and 728–739 are F1–F12.
        /// </summary>
        public static Dictionary<string, string> dicKeyboardChars = new Dictionary<string, string>
        {
            {"704", "Up Arrow"},
            {"705", "Left Arrow"},
            {"706", "Right Arrow"},
            {"707", "Down Arrow"},
            {"708", "Tab"},
            {"709", "Delete"},
            {"710", "Esc"},
            {"711", "Enter"},
            {"712", "End"},
            {"713", "Backspace"},
            {"714", "Insert"},
            {"715", "Page Up"},
            {"716", "Page Down"},
            {"717", "Home"},
            {"718", "0"},
            {"719", "1"},
            {"720", "2"},
            {"721", "3"},
            {"722", "4"},
            {"723", "5"},
            {"724", "6"},
            {"725", "7"},
            {"726", "8"},
            {"727", "9"},
            {"728", "F1"},
            {"729", "F2"},
            {"730", "F3"},
            {"731", "F4"},
            {"732", "F5"},
            {"733", "F6"},
            {"734", "F7"},
            {"735", "F8"},
            {"736", "F9"},
            {"737", "F10"},
            {"738", "F11"},
            {"739", "F12"}
        };

        /// <summary>
        /// Holds 21 codes, each a key of one of the three field dictionaries, and none also listed
        /// in FieldsWithFormatTypes. Matching is by exact string, so each code must keep its
        /// three-digit padding. The order of the codes has no effect on a membership test.
        /// </summary>
        public static string[] FieldsWithSubElements = new string[] {
            "033",
            "038",
            "039",
            "082",
            "083",
            "084",
            "091",
            "092",
            "101",
            "103",
            "116",
            "159",
            "160",
            "171",
            "172",
            "099",
            "151",
            "117",
            "068", 
            "111",
            "034"
        };

        /// <summary>
        /// Holds seven codes: 031, 035, 036, 037 and 070 are personal fields, 072 is a
        /// driver-license field and 169 is a military-ID field.
        /// </summary>
        public static string[] FieldsWithFormatTypes = new string[] {
            "035",
            "031",
            "036",
            "037",
            "169",
            "070",
            "072"
        };

        /// <summary>
        /// Each sub-element table keys its options with one-character strings counted from "0" with
        /// no gaps, here "0" to "7". An option number from zero becomes its key through ToString.
        /// </summary>
        public static Dictionary<string, string> DateSubElements = new Dictionary<string, string>
        {
         {"0",DateFormatDialogRes.Month_IntNoPad},
         {"1",DateFormatDialogRes.Month_Int0Pad},
         {"2",DateFormatDialogRes.Month_ShortName},
         {"3",DateFormatDialogRes.Month_LongName},
         {"4",DateFormatDialogRes.Day_IntNoPad},
         {"5",DateFormatDialogRes.Day_Int0Pad},
         {"6",DateFormatDialogRes.Year_Short},
         {"7",DateFormatDialogRes.Year_Long}
        };

        //SSNSubElements

        public static Dictionary<string, string> SSNSubElements = new Dictionary<string, string>
        {
         {"0",SSNFormatDialogRes.SSN1},
         {"1",SSNFormatDialogRes.SSN2},
         {"2",SSNFormatDialogRes.SSN3}
        };

        //PCSubElements

        public static Dictionary<string, string> PCSubElements = new Dictionary<string, string>
        {
         {"0",PostalCodeFormatDialogRes.PC1},
         {"1",PostalCodeFormatDialogRes.PC2}
        };

        // WeightSubElements
        public static Dictionary<string, string> WeightSubElements = new Dictionary<string, string>
        {
         {"0",WeightFormatDialogRes.wtRange},
         {"1",WeightFormatDialogRes.wtPound},
         {"2",WeightFormatDialogRes.wtKgs}
        };

        // MiddleNameSubElements
        public static Dictionary<string, string> MiddleNameSubElements = new Dictionary<string, string>
        {
         {"0",MiddleNameFormatDialogRes.FullName},
         {"1",MiddleNameFormatDialogRes.InitialFullName}
        };

        /// <summary>
        /// This has the same shape as MiddleNameSubElements: keys "0" and "1", with text read from
        /// the resource class once, at static initialization.
        /// </summary>
        public static Dictionary<string, string> AbbreviateNameSubElements = new Dictionary<string, string>
        {
         {"0",AbbreviatedNameDialogRes.AbbVtdName},
         {"1",AbbreviatedNameDialogRes.NonAbbVtdName}
        };

        // HeightSubElements

        public static Dictionary<string, string> HeightSubElements = new Dictionary<string, string>
        {
         {"0",HeightFormatDialogRes.CM},
         {"1",HeightFormatDialogRes.Feet_IntNoPad},
         {"2",HeightFormatDialogRes.Feet_Int0Pad},
         {"3",HeightFormatDialogRes.Inches_IntNoPad},
         {"4",HeightFormatDialogRes.Inches_Int0Pad},
         {"5",HeightFormatDialogRes.TotalIN}
        };

        // GenderSubElements

        public static Dictionary<string, string> GenderSubElements = new Dictionary<string, string>
        {
         {"0",GenderFormatDialogRes.GenChar},
         {"1",GenderFormatDialogRes.GenNum}
        };

        // OrganDonorSubElements

        public static Dictionary<string, string> OrganDonorSubElements = new Dictionary<string, string>
        {
         {"0",OrganDonorFormatDialogRes.OrganNum},
         {"1",OrganDonorFormatDialogRes.OrganChar},
         {"2",OrganDonorFormatDialogRes.OrganNumBlank},
         {"3",OrganDonorFormatDialogRes.OrganCharBlank}
        };
    }
}
