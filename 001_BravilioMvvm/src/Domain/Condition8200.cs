/*
 * Holds one bindable display condition: a name, a condition type, a state from DPConditionState
 * and an untyped Conditions object, raising change notifications through the NotifyPropertyChanged
 * base whenever a setter receives a new value.
 */
using System;

namespace Bravilio.Mvvm.Domain;

public enum DPConditionState
{
	Never,
	Always,
	IfSecure,
	IfNotSecure,
	NONE
}

[Serializable]
public class Condition8200 : NotifyPropertyChanged
{
	private string _conditionDisplayName;
	private DPConditionTypes _conditionType;
	private DPConditionState _conditionState;
	public Condition8200()
	{
		
	}
	
	public object Conditions { get; set; }

	public Condition8200(string conditionDisplayName, DPConditionTypes conditionType, DPConditionState conditionState, object conditions)
    {
        ConditionName = conditionDisplayName;
        ConditionType = conditionType;
        Conditions = conditions;
        EnumConditionState = conditionState;

        // For Symbology8200 the value is reassigned through an as cast, so anything other than a
        // Symbology82X becomes null.
        switch (conditionType)
        {
            case DPConditionTypes.Symbology8200:
                Conditions = conditions as Symbology82X;
                break;
        }
    }

	public string ConditionName
	{
		get { return _conditionDisplayName; }
		set
		{
			if (value != _conditionDisplayName)
			{
				_conditionDisplayName = value;
				OnPropertyChanged("ConditionName");
			}
		}
    }

	public DPConditionTypes ConditionType
	{
		get { return _conditionType; }
		set
		{
			if (value != _conditionType)
			{
				_conditionType = value;
				OnPropertyChanged("ConditionType");
			}
		}
	}

	public DPConditionState EnumConditionState
	{
		get { return _conditionState; }
		set
		{
			if (value != _conditionState)
			{
				_conditionState = value;
				OnPropertyChanged("EnumConditionState");
				// ConditionState is computed from EnumConditionState, so bound views are told to
				// reread it as well.
				OnPropertyChanged("ConditionState");
			}
		}
    }

	public string ConditionState
	{
		get 
		{
		    // Never shows as empty text; other states show their enum name, e.g. IfSecure.
		    return EnumConditionState == DPConditionState.Never 
				? "" 
				: EnumConditionState.ToString();
		}
    }
}
