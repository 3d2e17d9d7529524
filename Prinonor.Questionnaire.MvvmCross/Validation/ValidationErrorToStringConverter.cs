/*
 * Binding converter that turns a ValidationError into display text by looking up its key and
 * parameters in an optional language binder.
 */
using System;
using System.Globalization;
using Prinonor.Questionnaire.Validation;
using MvvmCross.Converters;
using MvvmCross.Localization;

namespace Prinonor.Questionnaire.MvvmCross.Validation
{
    public class ValidationErrorToStringConverter: MvxValueConverter<ValidationError, string>
    {
        private readonly IMvxLanguageBinder _textSource;
        
        public ValidationErrorToStringConverter(IMvxLanguageBinder TextSource = null)
        {
            _textSource = TextSource;
        }
        
        protected override string Convert(ValidationError value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }
            // The raw key is returned when no binder was given or the lookup returns null; a null
            // error gives null text.
            return _textSource?.GetText(value.Key, value.Params) ?? value.Key;
        }
    }
}
