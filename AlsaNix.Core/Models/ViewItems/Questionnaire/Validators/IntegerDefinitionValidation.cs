/*
 * Validates a single-digit integer typed as text. Empty input is rejected by default. Longer input
 * reports how many characters are extra, and a one-character value must be an ASCII digit.
 */
using Prinonor.Questionnaire.MvvmCross.Fields;
using Prinonor.Questionnaire.Validation;
using System;
using System.Linq;

namespace AlsaNix.Core.Models.ViewItems.Questionnaire.Validators
{
    class IntegerDefinitionValidation : IValueValidator<string>
    {
        public string ErrorKey { get; }
        /// <summary>
        /// Defaults to false, unlike the float validator, so empty input fails unless this is
        /// switched on.
        /// </summary>
        public bool IsEmptyValueValid = false;
        char[] AcceptedValues = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };

        public IntegerDefinitionValidation(string errorKey)
        {
            ErrorKey = errorKey;
        }

        public ValidationError Validate(string value)
        {
            if (IsEmptyValueValid && string.IsNullOrEmpty(value))
            {
                return null;
            }

            if (!string.IsNullOrEmpty(value))
            {
                if (value.Length > 1)
                {
                    // Reports the excess over one character: '123' gives '2'.
                    var errorLength = value.Length - 1;
                    return new ValidationError("questionnaire_general_IntFieldTooLongError", errorLength.ToString());
                }
                else
                {
                    // Only one character is left at this point, so badChars is either empty or
                    // that single character.
                    var badChars = string.Concat(value.Where(c => !IsAnyOf(c, AcceptedValues)));
                    if (badChars.Length == 0)
                        return null;
                    return new ValidationError(ErrorKey, badChars);
                }
            }

            // Reached only for null or empty input when empty input is not allowed.
            return new ValidationError("questionnaire_general_FieldMustNotBeEmpty", "");
        }

        private bool IsAnyOf(char needle, char[] haystack)
        {
            return haystack.Contains(needle);
        }
    }
}
