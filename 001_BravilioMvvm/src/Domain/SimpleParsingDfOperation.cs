/*
 * Holds one definition operation with a name, a type, an untyped payload and a sample-effect text,
 * each notifying setter skipping an unchanged value. Through IModel it exposes a CodeDevice
 * context: SubContext and OtherSubContext both return that same object, and UpdateWithBuilder
 * writes a trimmed device name into it.
 */
using System;
using System.Text;

namespace Bravilio.Mvvm.Domain;

[Serializable]
public class SimpleParsingDfOperation : NotifyPropertyChanged, IModel
{
    private readonly string id = "SimpleParsingDefaultOperation";
    private readonly string module = "Bravilio.Mvvm.SimpleParsing v1.1";
    /// <summary>
    /// Starts as a new CodeDevice and is replaced only by CodeDevice instances, so SubContext never
    /// returns null.
    /// </summary>
    private CodeDevice currentOperationContext = new();

    public SimpleParsingDfOperation(string simpleDfOperationName, SPDfOperationTypes simpleDfOperationType,
        object simpleDfOperations)
    {
        SimpleDfOperationName = simpleDfOperationName;
        SimpleDfOperationType = simpleDfOperationType;
        SimpleDfOperations = simpleDfOperations;
    }

    /// <summary>
    /// Stored as given, with no notification on change.
    /// </summary>
    public object SimpleDfOperations { get; set; }

    public string ID => id;

    public string Module => module;

    #region simple parsing definition operation properties

    private string _simpleDfOperationName;

    public string SimpleDfOperationName
    {
        get { return _simpleDfOperationName; }
        set
        {
            if (value == _simpleDfOperationName)
                return;
            _simpleDfOperationName = value;
            OnPropertyChanged("SimpleDfOperationName");
        }
    }

    private SPDfOperationTypes _simpleDfOperationType;

    public SPDfOperationTypes SimpleDfOperationType
    {
        get { return _simpleDfOperationType; }
        set
        {
            if (value == _simpleDfOperationType)
                return;
            _simpleDfOperationType = value;
            OnPropertyChanged("SimpleDfOperationType");
        }
    }

    private string _simpleDfEffectOnSample;

    public string SimpleParsingDfEffectOnSample
    {
        get { return _simpleDfEffectOnSample; }
        set
        {
            if (value == _simpleDfEffectOnSample)
                return;
            _simpleDfEffectOnSample = value;
            OnPropertyChanged("SimpleParsingDfEffectOnSample");
        }
    }

    #endregion simple parsing definition operation properties

    #region IModel Members

    /// <summary>
    /// Always true; this model puts no condition on execution.
    /// </summary>
    public bool CanExecute => true;

    public object SubContext
    {
        get => currentOperationContext;
        set
        {
            // Null and objects of other types fail the is test and are ignored without error.
            if (value is CodeDevice)
                currentOperationContext = value as CodeDevice;
        }
    }

    public object OtherSubContext
    {
        get => currentOperationContext;
        // Writes are discarded; this property only mirrors the same context as SubContext.
        set { }
    }

    /// <summary>
    /// A non-empty builder is taken as the device name, trimmed; an empty one leaves the context
    /// unchanged.
    /// </summary>
    public void UpdateWithBuilder(StringBuilder updater)
    {
        // looking for device name
        if (updater.Length > 0)
        {
            // e.g. "  Scanner1 \r\n" becomes "Scanner1".
            var name = updater.ToString().Trim();
            // The context object is changed in place, so anyone holding the object from SubContext
            // sees the new name.
            currentOperationContext.DeviceName = name;
        }
    }
    #endregion
}
