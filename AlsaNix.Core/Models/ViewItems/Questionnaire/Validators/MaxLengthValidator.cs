using Prinonor.Questionnaire.MvvmCross.Fields;
using Prinonor.Questionnaire.Validation;
using MvvmCross.Plugin.FieldBinding.Helper;

namespace AlsaNix.Core.Models.ViewItems.Questionnaire.Validators
{
    /// <summary>
    /// Validator, which checks if the length of a passed string in shorter or equal the maximum length.
    /// </summary>
    public class MaxLengthValidator : IValueValidator<string>
    {
        private readonly int _maxLength;
        private readonly string _errorKey;

        /// <summary>
        /// Initializes a new instance of the <see cref="MaxLengthValidator"/> class.
        /// </summary>
        /// <param name="maxLength">The maximum length of a string.</param>
        /// <param name="errorKey">The error key, which is presented as validation error, if the check fails.</param>
        public MaxLengthValidator(int maxLength, string errorKey)
        {
            _maxLength = maxLength;
            _errorKey = errorKey;
        }

        public ValidationError Validate(string value)
        {
            // Null passes here so that a missing value is left to a mandatory check; a string
            // exactly _maxLength long is still valid, e.g. 10 characters with a limit of 10.
            if (value != null && value.Length > _maxLength)
            {
                // returns an error if the string is too long.
                return new ValidationError(_errorKey, _maxLength);
            }

            // if all checks passed - there is no error.
            return null;
        }
    }
}
