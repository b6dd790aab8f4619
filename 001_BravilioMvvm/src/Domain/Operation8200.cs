/*
 * Holds one operation's name, DPOperationTypes type, effect-on-sample text and an untyped
 * Operations payload; the three properties raise change notification through the inherited
 * OnPropertyChanged only when the value actually changes.
 */
using System;

namespace Bravilio.Mvvm.Domain
{
    [Serializable]
    public class Operation8200 : NotifyPropertyChanged
    {
        private string _operationName;
        private DPOperationTypes _operationType;
        private string _effectOnSample;

        /// <summary>
        /// A plain field, so changes to it raise no notification.
        /// </summary>
        public object Operations;

        public Operation8200(string operationName, DPOperationTypes operationType, object operations)
        {
            // Going through the setters, the constructor raises notifications only for values that
            // differ from the defaults, so a null name raises none.
            this.OperationName = operationName;
            this.OperationType = operationType;
            this.Operations = operations;
        }

        public string OperationName
        {
            get => _operationName;
            set
            {
                if (value == _operationName)
                    return;

                _operationName = value;
                OnPropertyChanged("OperationName");
            }
        }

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
    }
}
