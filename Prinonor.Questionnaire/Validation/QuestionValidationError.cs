/*
 * Validation result types: a ValidationError carries a key and its format parameters, and
 * QuestionValidationError ties one such error to the entry that failed. The key-based constructor
 * only wraps its arguments in a new ValidationError.
 */
using System.Diagnostics;
using Prinonor.Questionnaire.Instance;

namespace Prinonor.Questionnaire.Validation
{
    public class QuestionValidationError
    {
        /// <summary>
        /// Kept out of the debugger's variable views.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly ValidationError _error;

        public QuestionValidationError(IQuestionnaireEntry question, ValidationError error)
        {
            Question = question;
            _error = error;
        }

        public QuestionValidationError(IQuestionnaireEntry question, string errorKey, params object[] errorParams) :
            this(question, new ValidationError(errorKey, errorParams))
        {
        }

        public IQuestionnaireEntry Question { get; }
    }

    public class ValidationError
    {
        public ValidationError(string errorKey, params object[] errorParams)
        {
            Key = errorKey;
            Params = errorParams;
        }

        public string Key { get; }

        public object[] Params { get; }
    }
}
