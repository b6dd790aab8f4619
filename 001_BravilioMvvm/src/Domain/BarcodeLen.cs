/*
 * Stores one barcode length option with its type, value and name, and rebuilds a display string
 * from a trimmed localized length prefix, the name and the value when the name changes.
 */
using ResourceLibrary.LocalResources;

namespace Bravilio.Mvvm.Domain
{
    [System.Serializable]
    public class BarcodeLen : NotifyPropertyChanged
    {
        public DPBarcodeLenTypes BarcodeLenType;

        public string BarcodeLenValue;

        public string BarcodeLenDisplayName;

        private string _barcodeLenName;

        public string BarcodeLenName
        {
            get { return _barcodeLenName; }
            set
            {
                // An equal name leaves the display string and listeners untouched, so later
                // changes to BarcodeLenValue alone are not reflected.
                if (value != _barcodeLenName)
                {
                    _barcodeLenName = value;
                    BarcodeLenDisplayName =
                        $"{MainWindowRes.DPBarcodeLength.Trim()} {value} {BarcodeLenValue}";
                    this.OnPropertyChanged("BarcodeLenName");
                }
            }
        }



        public BarcodeLen(string barcodeLenName, string barcodeLenVal, DPBarcodeLenTypes barcodeLenType)
        {
            BarcodeLenValue = barcodeLenVal;
            BarcodeLenName = barcodeLenName;
            BarcodeLenType = barcodeLenType;
        }
    }
}
