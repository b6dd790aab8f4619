/*
 * Builds display names for barcode-editing operations from resource strings and keeps the chosen
 * enum values beside them. InsertAimId labels an InsertAimId placement before or after the prefix;
 * InsertPrefixSuffixOrCharactersInBarcode labels prefix, suffix or character insertions and keeps
 * the insert text and position. Both are marked Serializable, so their public fields make up the
 * stored state.
 */
using System;
using LocalResources = ResourceLibrary.LocalResources;

namespace Bravilio.Mvvm.Domain
{
    [Serializable]
    public class InsertAimId
    {
        public SPDfInsertAimIdTypes InsertAimIdValue;
        public string InsertAimIdDisplayName;

        public InsertAimId(SPDfInsertAimIdTypes insertAimIdValue)
        {
            InsertAimIdValue = insertAimIdValue;
            // Only BeforePrefix and AfterPrefix set a display name, made of the format tag, a
            // space and the placement text; any other value leaves InsertAimIdDisplayName null.
            switch (insertAimIdValue)
            {
                case SPDfInsertAimIdTypes.BeforePrefix:
                    InsertAimIdDisplayName = LocalResources.SimpleParsingRes.SPInsertAimIdFormatTag + " " +
                                             LocalResources.SimpleParsingRes.SPDfInsertAimIdBeforePrefix;
                    break;
                case SPDfInsertAimIdTypes.AfterPrefix:
                    InsertAimIdDisplayName = LocalResources.SimpleParsingRes.SPInsertAimIdFormatTag + " " +
                                             LocalResources.SimpleParsingRes.SPDfInsertAimIdAfterPrefix;
                    break;
            }
        }
    }

    [Serializable]
    public class InsertPrefixSuffixOrCharactersInBarcode
    {
        public string InsertPrefixSuffixValue;
        public string CharactersToInsert;
        public string PositionToInsert;
        public DPInsertCharInBarcodeTypes InsertCharWhere;
        public string InsertPrefixSuffixCharsDisplayName;
        public SPDfOperationTypes InsertType;

        public InsertPrefixSuffixOrCharactersInBarcode(SPDfOperationTypes insertType, string insertPrefixOrSuffixValue,
            DPInsertCharInBarcodeTypes insertCharWhere, string insertCharPosition, string charactersToInsert)
        {
            InsertType = insertType;
            // Stored for every type but used only in the prefix and suffix labels.
            InsertPrefixSuffixValue = insertPrefixOrSuffixValue;
            // A type other than the three handled cases leaves the display name null.
            switch (insertType)
            {
                case SPDfOperationTypes.InsertPrefix:
                    InsertPrefixSuffixCharsDisplayName =
                        LocalResources.SimpleParsingRes.SPInsertPrefix + " " + InsertPrefixSuffixValue;
                    break;
                case SPDfOperationTypes.InsertSuffix:
                    InsertPrefixSuffixCharsDisplayName =
                        LocalResources.SimpleParsingRes.SPInsertSuffix + " " + InsertPrefixSuffixValue;
                    break;
                case SPDfOperationTypes.InsertCharacterInBarcode:
                {
                    // Where, what and position are kept only for character insertion; for prefix
                    // or suffix these arguments are ignored and the fields stay at their defaults.
                    InsertCharWhere = insertCharWhere;
                    CharactersToInsert = charactersToInsert;
                    InsertPrefixSuffixCharsDisplayName =
                        LocalResources.MainWindowRes.DPInsertChars + CharactersToInsert;
                    // The position is stored and shown only for SpecificPos; e.g. characters "AB"
                    // at position "3" give DPInsertChars + "AB" + DPAfterPosition + "3", joined
                    // with no added spaces.
                    if (insertCharWhere == DPInsertCharInBarcodeTypes.SpecificPos)
                    {
                        PositionToInsert = insertCharPosition;
                        InsertPrefixSuffixCharsDisplayName = InsertPrefixSuffixCharsDisplayName +
                                                             LocalResources.MainWindowRes.DPAfterPosition +
                                                             PositionToInsert;
                    }

                    break;
                }
            }
        }
    }
}
