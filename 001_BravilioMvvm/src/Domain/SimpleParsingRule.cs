/*
 * A named simple parsing rule with a match flag, four control bytes, a Symbology82X setting and
 * three observable lists of conditions, Sm operations and Df operations. The name and match flag
 * raise change notification through the inherited OnPropertyChanged when they change, and
 * CopySpRuleToNewRule copies the other settings into another rule.
 */
using System;
using System.Collections.ObjectModel;

namespace Bravilio.Mvvm.Domain
{
    [Serializable]
    public class SimpleParsingRule : NotifyPropertyChanged
    {
        /// <summary>
        /// From byte 4 - Condition Control (XB1 high bits)
        /// </summary>
        public byte ConditionControlHighBits { get; set; } 
        public byte ConditionControlLowBits { get; set; }
        /// <summary>
        /// From byte 4 - Operations Format Control (XB1 high bits)
        /// </summary>
        public byte FormatOutputControlHighBits { get; set; }
        public byte FormatOutputControlLowBits { get; set; }
        /// <summary>
        /// Plain field: copied by CopySpRuleToNewRule, but setting it raises no notification.
        /// </summary>
        public bool NearestMatch;
        private string _simpleParsingRuleName;
        private bool _simpleParsingMatchFound;

        /// <summary>
        /// Each rule starts with its own empty lists; they are public fields and can be replaced
        /// from outside.
        /// </summary>
        public ObservableCollection<SimpleParsingCondition> _simpleConditionList = new ObservableCollection<SimpleParsingCondition>();
        public ObservableCollection<SimpleParsingSmOperation> _simpleSmOperationList = new ObservableCollection<SimpleParsingSmOperation>();
        public ObservableCollection<SimpleParsingDfOperation> _simpleDfOperationList = new ObservableCollection<SimpleParsingDfOperation>();

        public SimpleParsingRule(int simpleParsingRuleNextNumber)
        {
            // E.g. 4 gives the name "Rule 4"; only this constructor creates a Symbology82X, so
            // after the string constructor Symbologies82xProperty is null.
            SimpleParsingRuleName = $"{"Rule"} {simpleParsingRuleNextNumber}";
            InitializeRule();
        }

        public SimpleParsingRule(string simpleParsingRuleName)
        {
            SimpleParsingRuleName = simpleParsingRuleName;
        }

        private void InitializeRule()
        {
            Symbologies82xProperty = new Symbology82X(null, false, true);
        }

        public string SimpleParsingRuleName
        {
            get { return _simpleParsingRuleName; }
            set
            {
                if (value == _simpleParsingRuleName)
                    return;
                _simpleParsingRuleName = value;
                OnPropertyChanged("SimpleParsingRuleName");
            }
        }


        public bool SimpleParsingMatchFound
        {
            get { return _simpleParsingMatchFound; }
            set
            {
                if (value == _simpleParsingMatchFound)
                    return;
                _simpleParsingMatchFound = value;
                OnPropertyChanged("SimpleParsingMatchFound");
            }
        }


        public Symbology82X Symbologies82xProperty { get; set; }
        
        /// <summary>
        /// Copies Simple Parsing Rule and all of its parsing rules to another Simple Parsing Rule 
        /// </summary>
        /// <param name="newRule"></param>
        public void CopySpRuleToNewRule(SimpleParsingRule newRule)
        {
            // Writes the field directly, so newRule raises no SimpleParsingMatchFound
            // notification; the name and the three lists of newRule are left as they are.
            newRule._simpleParsingMatchFound = _simpleParsingMatchFound;
            newRule.NearestMatch = NearestMatch;
            newRule.ConditionControlHighBits = ConditionControlHighBits;
            newRule.ConditionControlLowBits = ConditionControlLowBits;
            newRule.FormatOutputControlHighBits = FormatOutputControlHighBits;
            newRule.FormatOutputControlLowBits = FormatOutputControlLowBits;
            // The copy gets its own clone of the symbology, or null when this rule has none.
            newRule.Symbologies82xProperty = (Symbology82X)Symbologies82xProperty?.Clone();
        }
    }
}
