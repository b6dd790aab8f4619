/*
 * Holds one parsing condition: a display name, a condition type, a state and an untyped conditions
 * payload, with change notification for binding. Each notifying setter ignores an unchanged value
 * and otherwise raises PropertyChanged with the property's name; the state setter also raises it
 * for the derived text SimpleConditionState.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Bravilio.Mvvm.Domain;

namespace Bravilio.Mvvm.Domain;

[Serializable]
public class SimpleParsingCondition : NotifyPropertyChanged
{
    public SimpleParsingCondition(string simpleConditionDisplayName, DPConditionTypes simpleConditionType, DPConditionState simpleConditionState, object simpleConditions)
    {
        SimpleConditionName = simpleConditionDisplayName;
        SimpleConditionType = simpleConditionType;
        SimpleConditionStateEnum = simpleConditionState;
        // For the Symbology82X condition type the payload is cast with as, so an object of another
        // type is stored as null.
        if (simpleConditionType == DPConditionTypes.SimpleParsingCondSymbology82X)
            SimpleConditions = simpleConditions as Symbology82X;
        else
            SimpleConditions = simpleConditions;
    }

    #region simple parsing condition properties

    /// <summary>
    /// A plain auto-property, so replacing the payload raises no notification.
    /// </summary>
    public object SimpleConditions { get; set; }

    private string _simpleConditionDisplayName;
    public string SimpleConditionName
    {
        get { return _simpleConditionDisplayName; }
        set
        {
            if (value == _simpleConditionDisplayName)
                return;
            _simpleConditionDisplayName = value;
            OnPropertyChanged("SimpleConditionName");
        }
    }

    private DPConditionTypes _simpleConditionType;
    public DPConditionTypes SimpleConditionType
    {
        get { return _simpleConditionType; }
        set
        {
            if (value == _simpleConditionType)
                return;
            _simpleConditionType = value;
            OnPropertyChanged("SimpleConditionType");
        }
    }

    private DPConditionState _simpleConditionState;
    public DPConditionState SimpleConditionStateEnum
    {
        get { return _simpleConditionState; }
        set
        {
            if (value == _simpleConditionState)
                return;
            _simpleConditionState = value;
            OnPropertyChanged("SimpleConditionStateEnum");
            // SimpleConditionState is computed from the enum, so it needs its own notification for
            // bindings to refresh.
            OnPropertyChanged("SimpleConditionState");
        }
    }

    /// <summary>
    /// NONE shows as an empty string; any other state shows its enum name.
    /// </summary>
    public string SimpleConditionState => SimpleConditionStateEnum == DPConditionState.NONE ? "" : SimpleConditionStateEnum.ToString();

    #endregion simple parsing condition properties
}
