/*
 * Holds one statement-modifier operation: a display name, an SPSmOperationTypes type, an untyped
 * payload and a sample-effect text, for data binding. The name, type and effect setters return
 * early on an unchanged value and otherwise raise PropertyChanged with the property's name; the
 * payload is a plain auto-property that raises nothing.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Bravilio.Mvvm.Domain;

namespace Bravilio.Mvvm.Domain;

[Serializable]
public class SimpleParsingSmOperation : NotifyPropertyChanged
{
    /// <summary>
    /// Values go through the notifying setters, so a null name or the enum's default type counts as
    /// unchanged and is skipped.
    /// </summary>
    public SimpleParsingSmOperation(string simpleSmOperationDisplayName, SPSmOperationTypes simpleSmOperationType, object simpleSmOperations)
    {
        SimpleSmOperationDisplayName = simpleSmOperationDisplayName;
        SimpleSmOperationType = simpleSmOperationType;
        SimpleSmOperations = simpleSmOperations;
    }

    public object SimpleSmOperations { get; set; }

    #region Simple Parsing Statement Modifier properties

    private string _simpleSmOperationDisplayName;
    public string SimpleSmOperationDisplayName
    {
        get { return _simpleSmOperationDisplayName; }
        set
        {
            if (value == _simpleSmOperationDisplayName)
                return;
            _simpleSmOperationDisplayName = value;
            OnPropertyChanged("SimpleSmOperationDisplayName");
        }
    }

    private SPSmOperationTypes _simpleParsingSmOperation;
    public SPSmOperationTypes SimpleSmOperationType
    {
        get { return _simpleParsingSmOperation; }
        set
        {
            if (value == _simpleParsingSmOperation)
                return;
            _simpleParsingSmOperation = value;
            // The event uses the property name, not the differently named backing field.
            OnPropertyChanged("SimpleSmOperationType");
        }
    }

    private string _simpleSmEffectOnSample;
    public string SimpleParsingSmEffectOnSample
    {
        get { return _simpleSmEffectOnSample; }
        set
        {
            if (value == _simpleSmEffectOnSample)
                return;
            _simpleSmEffectOnSample = value;
            OnPropertyChanged("SimpleParsingSmEffectOnSample");
        }
    }

    #endregion Simple Parsing Statement Modifier properties
}
