/*
 * Validates a decimal typed as text. Each dot-separated part may hold at most two characters, and
 * every non-digit character is collected into one error. Empty input passes unless
 * IsEmptyValueValid is cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prinonor.Questionnaire.MvvmCross.Fields;
using Prinonor.Questionnaire.Validation;

namespace AlsaNix.Core.Models.ViewItems.Questionnaire.Validators
{
    class FloatDefinitionValidator : IValueValidator<string>
    {
        public string InvalidCharErrorKey { get; }
        public string TooLongErrorkey { get; }

        /// <summary>
        /// Only ASCII digits are accepted; signs, commas and spaces are all reported as invalid
        /// characters.
        /// </summary>
        char[] AcceptedValues = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };
        /// <summary>
        /// This is a public field defaulting to true, so a caller can require a value after
        /// construction.
        /// </summary>
        public bool IsEmptyValueValid = true;

        public FloatDefinitionValidator(string invalidCharErrorKey, string tooLongErrorkey)
        {
            InvalidCharErrorKey = invalidCharErrorKey;
            TooLongErrorkey = tooLongErrorkey;
        }

        public ValidationError Validate(string value)
        {
            if (IsEmptyValueValid && string.IsNullOrEmpty(value))
            {
                return null;
            }

            if (!IsEmptyValueValid && string.IsNullOrEmpty(value))
            {
                return new ValidationError("questionnaire_general_FieldMustNotBeEmpty", "");
            }

            // RemoveEmptyEntries drops empty parts, so '.5', '5.' and '1..2' all split cleanly.
            // The number of dots is not limited: '1.2.3' yields three valid parts.
            var split = value.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

            var error = new List<char>();

            foreach (var element in split)
            {
                // Length is checked before characters within each part, so 'abc' reports too long
                // rather than invalid characters. '12.345' fails on '345'.
                if (element.Length > 2)
                {
                    return new ValidationError(TooLongErrorkey, "");
                }

                foreach(var letter in element)
                {
                    if(!IsAnyOf(letter, AcceptedValues))
                    {
                        error.Add(letter);
                    }
                }
            }

            // Invalid characters are joined in order with duplicates kept: '1a.b' gives 'ab'.
            if (error.Any())
            {
                return new ValidationError(InvalidCharErrorKey, string.Join("",error));
            }

            return null;
        }

        private bool IsAnyOf(char needle, char[] haystack)
        {
            return haystack.Contains(needle);
        }
    }
}
