/*
 * Questionnaire entry whose answer is a validated value of TValue. Its value errors are wrapped as
 * question errors tagged with this entry, and self-validation runs the entry's own check before
 * the value's.
 */
using System.Collections.Generic;
using System.Linq;
using Prinonor.Questionnaire.Instance;
using Prinonor.Questionnaire.MvvmCross.FieldProperties;
using Prinonor.Questionnaire.Validation;
using MvvmCross.Plugin.FieldBinding;

namespace Prinonor.Questionnaire.MvvmCross.Fields
{
    public class BaseMvxQuestion<TValue>: QuestionnaireEntry
    {
        public readonly IValidatedNC<TValue> Value;
        public readonly INC<ValidationError> Error;
        
        public BaseMvxQuestion(IQuestionnaireEntry parent,TValue initialValue=default(TValue)): base(parent)
        {
            Value = new ValidatedNC<TValue>(initialValue);
            // Error is the same object as Value.Error, so binding either one shows the value's
            // first validator failure.
            Error = Value.Error;
        }
        
        public override IEnumerable<QuestionValidationError> Validate()
        {
            return Value.Validate().Select(e=>new QuestionValidationError(this,e));
        }
        
        public override void ValidateSelf()
        {
            base.ValidateSelf();
            Value.ValidateSelf();
        }
    }
}
