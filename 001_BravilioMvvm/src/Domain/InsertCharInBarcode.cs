/*
 * Stores one request to insert characters into a barcode: the characters, where to insert them, a
 * position string and a communication mode. The constructor builds the display text for the
 * request once, from resource strings.
 */
using System;

namespace Bravilio.Mvvm.Domain
{
    [Serializable]
    public class InsertCharInBarcode
    {
        public string CharactersToInsert;
        public DPInsertCharInBarcodeTypes InsertCharWhere;
        public string InsertCharInBarcodeDisplayName;
        public string InsertCharPos;
        public DPInsertCharCommMode CommMode;

        public InsertCharInBarcode(string charactersToInsert, DPInsertCharInBarcodeTypes insertCharWhere, string insertCharPos, DPInsertCharCommMode commMode)
        {
            this.CharactersToInsert = charactersToInsert;
            this.InsertCharWhere = insertCharWhere;
            this.InsertCharPos = insertCharPos;
            this.InsertCharInBarcodeDisplayName = ResourceLibrary.LocalResources.MainWindowRes.DPInsertChars + " " + charactersToInsert;
            // The label is the insert-chars text and the characters, followed by a placement
            // phrase. Only SpecificPos appends InsertCharPos; for example, "AB" at position "5"
            // gives "<DPInsertChars> AB <DPAfterPosition> 5". Any other enum value leaves just the
            // prefix and the characters. Later changes to the fields do not rebuild the label.
            switch (insertCharWhere)
            {
                case DPInsertCharInBarcodeTypes.StartOfBarcode:
                    this.InsertCharInBarcodeDisplayName += " " + ResourceLibrary.LocalResources.MainWindowRes.DPAtStart;
                    break;
                case DPInsertCharInBarcodeTypes.EndOfBarcode:
                    this.InsertCharInBarcodeDisplayName += " " + ResourceLibrary.LocalResources.MainWindowRes.DPAtEnd;
                    break;
                case DPInsertCharInBarcodeTypes.SpecificPos:
                    this.InsertCharInBarcodeDisplayName += " " + ResourceLibrary.LocalResources.MainWindowRes.DPAfterPosition + " " + InsertCharPos;
                    break;
            }
            this.CommMode = commMode;
        }
    }
}
