/*
 * A named parsing configuration with a match flag, four control bytes and a Symbology82X setting;
 * CopyRuleTo copies all of these except the name into another rule, cloning the symbology.
 */
using System;

namespace Bravilio.Mvvm.Domain
{
    [Serializable]
    public class ParsingRule8200 : NotifyPropertyChanged
    {
        /// <summary>
        /// A plain field, copied by CopyRuleTo but raising no notification.
        /// </summary>
        public bool NearestMatch;
        private string _parsingRuleName;
        private bool _matchFound;

        public byte ConditionControlHighBits { get; set; }
        public byte ConditionControlLowBits { get; set; }
        public byte OperationsFormatControlHighBits { get; set; }
        public byte OperationsFormatControlLowBits { get; set; }

        /// <summary>
        /// Leaves the name and Symbologies82XPropery null.
        /// </summary>
        public ParsingRule8200()
        {
        }

        public ParsingRule8200(int parsingRules8200NextNumber)
        {
            // E.g. 3 gives the name "Configuration 3"; only this constructor creates a
            // Symbology82X.
            ParsingRuleName = $"{"Configuration"} {parsingRules8200NextNumber}";
            InitializeRule();
        }

        private void InitializeRule()
        {
            Symbologies82XPropery = new Symbology82X(null, false, true);
        }

        public ParsingRule8200(string parsingRuleName)
        {
            ParsingRuleName = parsingRuleName;
        }

        public Symbology82X Symbologies82XPropery { get; set; }

        public string ParsingRuleName
        {
            get { return _parsingRuleName; }
            set
            {
                if (value == _parsingRuleName)
                    return;
                _parsingRuleName = value;
                OnPropertyChanged("ParsingRuleName");
            }
        }

        public bool MatchFound
        {
            get { return _matchFound; }
            set
            {
                if (value == _matchFound)
                    return;
                _matchFound = value;
                OnPropertyChanged("MatchFound");
            }
        }
        
        /// <summary>
        /// Copies the settings of this rule to another rule
        /// </summary>
        /// <param name="newRule"></param>
        public void CopyRuleTo(ParsingRule8200 newRule)
        {
            // Writes the field directly, so newRule raises no MatchFound notification; its name
            // stays as it was.
            newRule._matchFound = _matchFound;
            newRule.NearestMatch = NearestMatch;
            newRule.ConditionControlHighBits = ConditionControlHighBits;
            newRule.ConditionControlLowBits = ConditionControlLowBits;
            newRule.OperationsFormatControlHighBits = OperationsFormatControlHighBits;
            newRule.OperationsFormatControlLowBits = OperationsFormatControlLowBits;
            // Each rule gets its own symbology copy from Clone, or null when this rule has none;
            // the cast needs Clone to return a Symbology82X.
            newRule.Symbologies82XPropery = (Symbology82X) Symbologies82XPropery?.Clone();
        }
    }
}
