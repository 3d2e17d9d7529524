/*
 * Wraps another preparer and, when it returns null, builds a default blueprint from the question
 * type alone. The inner result is used as is, including an empty sequence; only null triggers
 * Fallback. Fallback itself returns null with a warning for unsupported types, so callers still
 * have to handle null.
 */
using System.Collections.Generic;
using Prinonor.Common;
using Prinonor.Common.Debugging;
using Prinonor.Questionnaire.Blueprint;
using AlsaNix.Core.Models.Database.User.Questionnaire;
using AlsaNix.Core.Models.ViewItems.Questionnaire.Items;

namespace AlsaNix.Core.Preparer
{
    public class FallbackQuestionPreparer : IQuestionPreparer
    {
        private readonly IQuestionPreparer _preparer;

        public FallbackQuestionPreparer(IQuestionPreparer preparer)
        {
            _preparer = preparer.NotNull();
        }

        public IEnumerable<IQuestionnaireEntryBlueprint> Prepare(Question rawQuestion, Answer rawAnswer, QuestionnairePrepareParameter parameter)
            => _preparer.Prepare(rawQuestion, rawAnswer, parameter) ?? Fallback(rawQuestion);

        /// <summary>
        /// TextOutput is the only type whose blueprint receives the question itself; every other
        /// blueprint is built without it.
        /// </summary>
        private IEnumerable<IQuestionnaireEntryBlueprint> Fallback(Question rawQuestion)
        {
            // switch depending on the question type given directly from the client
            if (rawQuestion.QType == QuestionType.TextOutput)
            {
                return new List<IQuestionnaireEntryBlueprint> { new QuestionnaireTextOutput.Blueprint(rawQuestion) };
            }

            switch (rawQuestion.QType)
            {
                case QuestionType.ShortFreeText:
                    return new List<IQuestionnaireEntryBlueprint> { new QuestionnaireTextInput.Blueprint() };
                case QuestionType.TextInput:
                    // Text inputs reuse the text input with its multiline flag set to true.
                    return new List<IQuestionnaireEntryBlueprint> { new QuestionnaireTextInput.Blueprint(true) };
                // Integer questions are shown as radio buttons rather than as a numeric input.
                case QuestionType.Integer:
                    return new List<IQuestionnaireEntryBlueprint> { new QuestionnaireRadioButton.Blueprint() };
                case QuestionType.FloatingPoint:
                    return new List<IQuestionnaireEntryBlueprint> { new QuestionnaireFloatInput.Blueprint() };
                case QuestionType.Checkbox:
                    return new List<IQuestionnaireEntryBlueprint> { new QuestionnaireSingleCheckbox.Blueprint() };
                // Any QuestionType value not listed above logs a warning and yields null.
                default:
                    Logger.Warning($"Cannot create question for question type '{rawQuestion.QType}'!");
                    return null;
            }
        }
    }
}
