/*
 * Question that keeps the raw view input next to a parsed form and reparses on every input change.
 * When parsing fails, a single error built from the error key and the raw input replaces the
 * parsed value's validator results.
 */
using System.Collections.Generic;
using System.Linq;
using Prinonor.Questionnaire.Instance;
using Prinonor.Questionnaire.MvvmCross.FieldProperties;
using Prinonor.Questionnaire.Validation;
using MvvmCross.Plugin.FieldBinding;

namespace Prinonor.Questionnaire.MvvmCross.Fields
{
    public class BaseParsingQuestion<TViewValue, TParsedValue>: BaseMvxQuestion<TViewValue>
    {
        public delegate bool ValueParser(TViewValue input, out TParsedValue output);
        
        public readonly IValidatedNC<TParsedValue> ParsedValue = new ValidatedNC<TParsedValue>();
        public readonly INC<ValidationError> ParsedError;
        private readonly ValueParser _valueParser;
        private readonly string _errorKey;
        private bool _parsedValueIsValid = true;
        public BaseParsingQuestion(IQuestionnaireEntry parent, ValueParser valueParser,string errorKey,TViewValue initialValue=default(TViewValue)) : base(parent,initialValue)
        {
            ParsedError = ParsedValue.Error;
            _valueParser = valueParser;
            _errorKey = errorKey;
            // Parses the initial input once so ParsedValue and the parse flag match it before any
            // edit.
            ParseValue();
            // ImmediateChanged is used so reparsing and error updates happen synchronously with
            // the edit, on the same thread.
            Value.ImmediateChanged += ViewValue_Changed;
        }
        
        private void ViewValue_Changed(object sender,System.EventArgs e)
        {
            ValidateSelf();
        }
        
        private void ParseValue()
        {
            // A failed parse leaves ParsedValue holding its last successfully parsed value.
            _parsedValueIsValid = _valueParser(Value.Value, out TParsedValue parsedValue);
            if (_parsedValueIsValid)
            {
                ParsedValue.Value = parsedValue;
            }
        }
        
        public override IEnumerable<QuestionValidationError> Validate()
        {
            // While the input does not parse, only the parse error is returned and every other
            // validator is skipped.
            if (!_parsedValueIsValid)
            {
                return new[]{new QuestionValidationError(this, _errorKey, Value.Value) };
            }
            return base.Validate().Concat(ParsedValue.Validate().Select(e => new QuestionValidationError(this, e)));
        }
        
        public override void ValidateSelf()
        {
            base.ValidateSelf();
            ParseValue();
            if (_parsedValueIsValid)
            {
                // Needed even though the setter validates: "12" parses to 12, "12x" fails and
                // keeps 12, then "12" again assigns an equal value, so only this call clears the
                // stale parse error.
                ParsedValue.ValidateSelf();
            }
            else
            {
                ParsedValue.Error.Value = new ValidationError(_errorKey,Value.Value);
            }
        }
    }
}
