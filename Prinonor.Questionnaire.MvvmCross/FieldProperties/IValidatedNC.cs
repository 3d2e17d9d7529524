/*
 * Contract for a bindable value of T that accepts validators, reports their failures, and
 * publishes the current failure through its own Error property.
 */
using System;
using System.Collections.Generic;
using Prinonor.Questionnaire.MvvmCross.Fields;
using Prinonor.Questionnaire.Validation;
using MvvmCross.Plugin.FieldBinding;

namespace Prinonor.Questionnaire.MvvmCross.FieldProperties
{
    public interface IValidatedNC<T> : INC<T>
    {
        INC<ValidationError> Error { get; }
        void AddValidator(IValueValidator<T> validator);
        IEnumerable<ValidationError> Validate();
        void ValidateSelf();
        event EventHandler ImmediateChanged;
    }
}
