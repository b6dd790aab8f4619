using System;
using System.Collections.Generic;
using Bravilio.Mvvm.Domain;
using ResourceLibrary;

namespace Bravilio.Mvvm.Domain;

/// <summary>
/// Represents collection of the possible symbology settings for AnyDataEdge 82X barcode reader
/// </summary>
[Serializable]
public class Symbology82X : NotifyPropertyChanged, ICloneable
{
    /*
     * _symbologies82XStr is a string containing the collection of selected barode symbologies, each
     * on a separate line:
     *
     * Barcodes present
     *   Code 39
     *   UPC/EAN/JAN
     *
     * _symbologies82XDict is a Dictionary of objects of class DP8200SymbologyProp which enumerates
     * the possible barcode symbologies for the AnydataEdge 82X reader.
     */
    protected Dictionary<string, DP8200SymbologyProp> _symbologies82XDictionary;
    /// <summary>
    /// This text is rebuilt on every assignment to Symbologies82XDictionary and is never set
    /// directly.
    /// </summary>
    private string _symbologies82XStr;

    /// <summary>
    /// AllSymbologies and IsNotEqual must be set before the dictionary, because its setter reads
    /// both of them.
    /// </summary>
    public Symbology82X(Dictionary<string, DP8200SymbologyProp> symbologyPropertiesDict, bool isNotEqual,
        bool allSymbologies)
    {
        AllSymbologies = allSymbologies;
        IsNotEqual = isNotEqual;
        Symbologies82XDictionary = symbologyPropertiesDict;
    }

    /// <summary>
    /// IsNotEqual is fixed to false before the dictionary is assigned, since the setter uses it to
    /// derive the values.
    /// </summary>
    public Symbology82X(uint symbUint, uint symbExUint)
    {
        IsNotEqual = false;
        var symbologies =
            CreateSymbologyDictionaryFromValues(symbUint, symbExUint, out var isAllSymbologies);
        AllSymbologies = isAllSymbologies;
        Symbologies82XDictionary = symbologies;
    }

    private static Dictionary<string, DP8200SymbologyProp> CreateSymbologyDictionaryFromValues(uint symbValue,
        uint symbExValue, out bool isAllSymbologies)
    {
        return SimpleParsingUtility.CreateSymbologyPropDictionaryFromSymbValues(symbValue, symbExValue,
            out isAllSymbologies);
    }

    public bool IsNotEqual { get; set; }

    public bool AllSymbologies { get; set; }

    /// <summary>
    /// The backing field is per instance, as are SymbologyValue and SymbologyExValue.
    /// </summary>
    public Dictionary<string, DP8200SymbologyProp> Symbologies82XDictionary
    {
        get { return _symbologies82XDictionary; }
        set
        {
            // Null, empty, or all but one of the known symbologies counts as all-or-none. With 30
            // known entries, 29 or more selected lands here.
            if (value == null || value.Count == 0 || value.Keys.Count >= DPConstants8200.dicDP82xSymbologies.Keys.Count - 1)
            {
                _symbologies82XDictionary = new Dictionary<string, DP8200SymbologyProp>();
                // either all symbologies are set or none 
                if (AllSymbologies)
                {
                    // The shared constant table itself is stored, not a copy, and both values get
                    // all bits set.
                    _symbologies82XDictionary = DPConstants8200.dicDP82xSymbologies;
                    SymbologyValue = uint.MaxValue;
                    SymbologyExValue = uint.MaxValue;
                    _symbologies82XStr = DP82xUtility.CreateSymbologiesStrFromValues(SymbologyValue, SymbologyExValue);
                }
                else
                {
                    // not all symbologies: assign the value as given and clear the symbology values
                    _symbologies82XDictionary = value;
                    // Both values become zero. A null value is stored as null.
                    SymbologyValue = 0;
                    SymbologyExValue = 0;
                }
            }
            else
            {
                _symbologies82XDictionary = value;
                // For a partial selection both values are derived from the dictionary, with
                // IsNotEqual taken into account.
                SymbologyValue = DP82xUtility.SymbologyValueFromDp82XSymbologies(_symbologies82XDictionary, IsNotEqual);
                SymbologyExValue =
                    DP82xUtility.SymbologyExValueFromDp82XSymbologies(_symbologies82XDictionary, IsNotEqual);
            }

            // The text list always follows the two values, whichever branch set them.
            _symbologies82XStr = DP82xUtility.CreateSymbologiesStrFromValues(SymbologyValue, SymbologyExValue);
        }
    }

    // Get the SimpleParsingCondition name based Symbology82X properties (e.g. Barcodes present)
    public string GetSymbologiesConditionDisplayName => DP82xUtility.SymbologiesConditionNameBySymbologyValues(
        SymbologyValue, SymbologyExValue, IsNotEqual, AllSymbologies);

    public uint SymbologyValue { get; private set; }

    public uint SymbologyExValue { get; private set; }

    //Returns text string containing the list of barcode symbologies currently selected 
    public string Symbologies82XStr => _symbologies82XStr;

    public bool SymbologyNotEqual { get; set; }

    #region ICloneable Members

    public object Clone()
    {
        // The initializer runs the dictionary setter again, this time with the copied flags and a
        // copy of the dictionary.
        var sym82X = new Symbology82X(SymbologyValue, SymbologyExValue)
        {
            IsNotEqual = IsNotEqual,
            AllSymbologies = AllSymbologies,
            Symbologies82XDictionary = new Dictionary<string, DP8200SymbologyProp>(Symbologies82XDictionary)
        };
        return sym82X;
    }

    #endregion
}
