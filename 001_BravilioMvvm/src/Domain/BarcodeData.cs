/*
 * Stores one barcode data option with its type, value and name, and rebuilds a display string from
 * a trimmed localized prefix, the name and the value whenever the name changes.
 */
using ResourceLibrary.LocalResources;
using System;

namespace Bravilio.Mvvm.Domain
{
    [Serializable]
    public class BarcodeData : NotifyPropertyChanged
    {
        public DPBarcodeDataTypes BarcodeDataType;

        public string BarcodeDataValue;

        public string BarcodeDataDisplayName;

        private string _barcodeDataName;

        public string BarcodeDataName
        {
            get { return _barcodeDataName; }
            set
            {
                if (value != _barcodeDataName)
                {
                    _barcodeDataName = value;
                    BarcodeDataDisplayName = $"{MainWindowRes.DPBarcodeData.Trim()} {value} {BarcodeDataValue}";
                    this.OnPropertyChanged("BarcodeDataName");
                }
            }
        }



        public BarcodeData(string barcodeDataName, string barcodeDataVal, DPBarcodeDataTypes barcodeDataType)
        {
            BarcodeDataValue = barcodeDataVal;
            // Value is set first so the name setter can include it; a null name matches the unset
            // field, leaving the display string null.
            BarcodeDataName = barcodeDataName;
            BarcodeDataType = barcodeDataType;
        }
    }
}
