/*
 * Holds one value of T, reruns its validators each time the value actually changes, and publishes
 * the first failure through Error before announcing the change. Subscribers to ImmediateChanged
 * hear of it synchronously on the setting thread, while Changed is queued onto the main thread, so
 * listeners that must react in step with the edit use ImmediateChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prinonor.Questionnaire.MvvmCross.Fields;
using Prinonor.Questionnaire.Validation;
using MvvmCross.Base;
using MvvmCross.Plugin.FieldBinding;


namespace Prinonor.Questionnaire.MvvmCross.FieldProperties
{
    public class ValidatedNC<T>: MvxMainThreadDispatchingObject,IValidatedNC<T>
    {
        public INC<ValidationError> Error { get; } = new NC<ValidationError>();
        private readonly List<IValueValidator<T>> _validators = new List<IValueValidator<T>>();
        
        public ValidatedNC()
        {}
        
        public ValidatedNC(T initialValue)
        {
            // Seeding the value here runs no validators and raises no events, so Error stays null
            // until the value changes or ValidateSelf is called.
            _value = initialValue;
        }
        
        private T _value;
        public event EventHandler Changed;
        public event EventHandler ImmediateChanged;
        
        public Type ValueType => typeof(T);
        
        public T Value
        {
            get => _value;
            set
            {
                // Assigning an equal value is ignored, so it neither revalidates nor notifies.
                if (!Equals(value, _value))
                {
                    _value = value;
                    ValidateSelf();
                    RaiseChanged();
                }
            }
        }
        
        object INotifyChange.Value
        {
            get => Value;
            // The object is cast to T, so a value of another type throws here.
            set => Value = (T)value;
        }
        
        public void AddValidator(IValueValidator<T> validator)
        {
            _validators.Add(validator);
        }
        
        public void ValidateSelf()
        {
            Error.Value = Validate().FirstOrDefault();
        }
        
        public IEnumerable<ValidationError> Validate()
        {
            // The query is deferred: it runs against whatever value is held when it is enumerated,
            // and null results from validators count as passes.
            return _validators.Select(v => v.Validate(_value)).Where(error=> error!=null);
        }
        
        public void RaiseChanged()
        {
            ImmediateChanged?.Invoke(this,EventArgs.Empty);
            if (Changed != null)
            {
                InvokeOnMainThread(() => { Changed?.Invoke(this, EventArgs.Empty); });
            }
        }
    }
}
