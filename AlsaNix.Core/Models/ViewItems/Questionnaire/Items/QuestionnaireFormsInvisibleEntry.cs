/*
 * Keeps a stored question and answer in the questionnaire without any visible field. It never
 * validates, yields no children, never raises its change event and ignores SetAnswerValue, so
 * saving returns the raw answer exactly as it was loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prinonor.Questionnaire.Instance;
using Prinonor.Questionnaire.Validation;
using AlsaNix.Core.Models.Database.User.Questionnaire;

namespace AlsaNix.Core.Models.ViewItems.Questionnaire.Items
{
    public class QuestionnaireFormsInvisibleEntry : ITallevioSaveableQuestion
    {
        public class Blueprint : Prinonor.Questionnaire.Blueprint.IQuestionnaireEntryBlueprint
        {
            private readonly Question _rawQuestion;
            private readonly Answer _rawAnswer;

            public Blueprint(Question rawQuestion, Answer rawAnswer)
            {
                _rawQuestion = rawQuestion;
                _rawAnswer = rawAnswer;
            }

            public IQuestionnaireEntry Build(IQuestionnaireEntry parent)
            {
                return new QuestionnaireFormsInvisibleEntry(parent, _rawQuestion, _rawAnswer);
            }
        }

        public QuestionnaireFormsInvisibleEntry(IQuestionnaireEntry parent, Question rawQuestion, Answer rawAnswer)
        {
            Parent = parent;
            RawQuestion = rawQuestion;
            RawAnswer = rawAnswer;
        }

        public IQuestionnaireEntry Parent { get; }

        /// <summary>
        /// Reports no errors, so this entry never blocks the questionnaire.
        /// </summary>
        public IEnumerable<QuestionValidationError> Validate()
        {
            return Enumerable.Empty<QuestionValidationError>();
        }

        public void ValidateSelf()
        {
            return;
        }

        public IEnumerable<IQuestionnaireEntry> Iterate()
        {
            return Enumerable.Empty<IQuestionnaireEntry>();
        }

        public void TriggerChangedEvent()
        {
        }

        /// <summary>
        /// Declared for the interface; nothing in this class raises it.
        /// </summary>
        public event EventHandler OnContentChanged;

        public Question RawQuestion { get; }
        public void SetAnswerValue(string value)
        {
        }

        /// <summary>
        /// Never assigned, so it stays false.
        /// </summary>
        public bool IsEditable { get; }
        public AnswerSource Source { get; set; }
        public Answer RawAnswer { get; }
        /// <summary>
        /// Hands back the loaded answer untouched; Source is not used.
        /// </summary>
        public Answer PrepareRawAnswer()
        {
            return RawAnswer;
        }
    }
}
