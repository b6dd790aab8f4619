using System;

namespace Bravilio.Mvvm.Domain
{
    /// <summary>
    /// This class defines the rules for an existing operation
    /// </summary>
    [Serializable]
    public class Operation : NotifyPropertyChanged
    {
        private string _operationName;
        private DPOperationTypes _operationType;
        private string _effectOnSample;

        /// <summary>
        /// Operations is a plain public field, so assigning it raises no change notification.
        /// </summary>
        public object Operations;

        /// <summary>
        /// Get the Operation name - the Operation name
        /// </summary>
        public string OperationName
        {
            get => _operationName;
            set
            {
                // Equal values return early so bound views are not notified of non-changes. The
                // same rule applies to the other setters.
                if (value == _operationName)
                    return;

                _operationName = value;
                OnPropertyChanged("OperationName");
            }
        }

        /// <summary>
        /// Get or the set the Operation type defined by DPOperationTypes
        /// </summary>
        public DPOperationTypes OperationType
        {
            get => _operationType;
            set
            {
                if (value == _operationType)
                    return;

                _operationType = value;
                OnPropertyChanged("OperationType");
            }
        }

        /// <summary>
        /// Get or set the Effect On Sample property
        /// </summary>
        public string EffectOnSample
        {
            get => _effectOnSample;
            set
            {
                if (value == _effectOnSample)
                    return;

                _effectOnSample = value;
                OnPropertyChanged("EffectOnSample");
            }
        }

        /// <summary>
        /// This is the default constructor for the type operation
        /// </summary>
        /// <param name="operationName">Constructs the operation by the operation defined by operationName</param>
        /// <param name="operationType">Contrsucts the operation type</param>
        /// <param name="operations">definition of the meta or property object of various types of operations</param>
        public Operation(string operationName, DPOperationTypes operationType, object operations)
        {
            // Setting through the properties raises PropertyChanged during construction.
            // EffectOnSample is left null.
            this.OperationName = operationName;
            this.OperationType = operationType;
            this.Operations = operations;
        }
    }
}
