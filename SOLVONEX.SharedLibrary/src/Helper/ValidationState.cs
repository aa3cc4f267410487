using System;
using Prism.Mvvm;

namespace SOLVONEX.SharedLibrary.Helper
{
    /// <summary>
    ///Indicates the validation state of an AccessPath
    /// </summary>
    public class ValidationState<TObjectToValidate> : BindableBase where TObjectToValidate : class
    {
        public ValidationState(TObjectToValidate target, Action<ValidationState<TObjectToValidate>> validateAction)
        {
            Target = target;
            ValidateAction = validateAction;
        }

        /// <summary>
        /// The values of State named in the comment below.
        /// </summary>
        public const int Valid = 1, Invalid = 2;

        #region Private members

        private string _message;
        private int _state;

        #endregion

        /// <summary>
        ///The validation message
        /// </summary>
        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                RaisePropertyChanged(nameof(Message));
            }
        }

        /// <summary>
        ///The validation state
        /// 0 - none
        /// 1 - valid
        /// 2 - invalid
        /// </summary>
        public int State
        {
            get { return _state; }
            set
            {
                _state = value;
                RaisePropertyChanged(nameof(State));
            }
        }

        /// <summary>
        ///The related object on which the state repose
        /// </summary>
        public TObjectToValidate Target { get; private set; }

        /// <summary>
        /// The check that sets Message and State; given with the constructor.
        /// </summary>
        private Action<ValidationState<TObjectToValidate>> ValidateAction
        {
            get;
            set;
        }

        


        public void Validate()
        {
            ValidateAction(this);
        }

        
        
    }
}
