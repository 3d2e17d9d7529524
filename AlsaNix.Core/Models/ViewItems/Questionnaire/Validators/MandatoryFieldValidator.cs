/*
 * Reports a value as missing by returning a ValidationError with the given key when it is null or
 * an empty string. Whitespace strings and non-strings pass, and null means valid.
 */
using Prinonor.Questionnaire.MvvmCross.Fields;
using Prinonor.Questionnaire.Validation;
using MvvmCross.Plugin.FieldBinding.Helper;

namespace AlsaNix.Core.Models.ViewItems.Questionnaire.Validators
{
    class MandatoryFieldValidator<TValue> : IValueValidator<TValue>
    {
        private string ErrorKey;

        public MandatoryFieldValidator(string errorKey)
        {
            this.ErrorKey = errorKey;
        }

        public ValidationError Validate(TValue value)
        {
            if (value == null)
            {
                return new ValidationError(ErrorKey, "");
            }

            // For a non-string TValue, as yields null, so any non-null non-string value is
            // accepted.
            string ValueString = value as string;

            if(ValueString != null && string.IsNullOrEmpty(ValueString))
            {
                return new ValidationError(ErrorKey, "");
            }

            return null;
        }
    }
}
