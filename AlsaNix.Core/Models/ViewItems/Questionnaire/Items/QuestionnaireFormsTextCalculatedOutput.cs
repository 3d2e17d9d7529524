/*
 * Shows a read-only total computed from the radio buttons in the questionnaire's top-level groups.
 * SetValue totals the stored answers when loading, and NotifyChange totals the current values on
 * later changes; both share ExtractValue. Each button adds its integer answer, weighted when its
 * area is "F" and filtered by this question's area. PrepareRawAnswer returns null, so the total is
 * not saved.
 */
using System;
using System.Globalization;
using Prinonor.Questionnaire.Instance;
using Prinonor.Questionnaire.MvvmCross.Fields;
using AlsaNix.Core.Models.Database.User.Questionnaire;

namespace AlsaNix.Core.Models.ViewItems.Questionnaire.Items
{
    public class QuestionnaireFormsTextCalculatedOutput : MutableQuestion<string>, IUpdateableQuestion
    {
        public class Blueprint : TallevioQuestionBlueprint
        {
            private readonly Question _rawQuestion;

            public Blueprint(Question rawQuestion)
            {
                _rawQuestion = rawQuestion;
            }

            public override IQuestionnaireEntry Build(IQuestionnaireEntry parent)
            {
                return new QuestionnaireFormsTextCalculatedOutput(RawQuestion, RawAnswer, Source, UpdateAction, parent);
            }
        }

        public bool IsEditable => false;

        public QuestionnaireFormsTextCalculatedOutput(
            Question rawQuestion,
            Answer rawAnswer,
            AnswerSource source,
            Action updateAction,
            IQuestionnaireEntry parent)
            : base(rawQuestion, rawAnswer, updateAction, parent)
        {
        }

        /// <summary>
        /// Label text comes from the question's third text field.
        /// </summary>
        public string Text => RawQuestion.Text3;

        /// <summary>
        /// Null means there is no answer to write for this output.
        /// </summary>
        public override Answer PrepareRawAnswer()
        {
            return null;
        }

        public void SetValue(TallevioQuestionnaire questionnaire)
        {
            // On load, totals the stored answers, each from its button's slot; NotifyChange totals
            // the current values instead.
            ExtractValue(questionnaire, (QuestionnaireRadioButton button) => button.Source.Get(button.RawAnswer));
        }

        public void NotifyChange(TallevioQuestionnaire questionnaire)
        {
            ExtractValue(questionnaire, (button) => button.Value.Value);
        }

        /// <summary>
        /// Walks only the root's direct groups and their direct radio buttons, so buttons nested
        /// deeper or lying outside a group are not counted.
        /// </summary>
        private void ExtractValue(TallevioQuestionnaire questionnaire, Func<QuestionnaireRadioButton, string> extractStrategy)
        {
            var root = questionnaire.Root;

            // With no root yet, Value keeps its previous total.
            if (root == null)
                return;

            double result = 0;
            foreach (var entry in root)
            {
                if (!(entry is QuestionnaireGroup group)) continue;

                foreach (var groupEntry in group)
                {
                    if (!(groupEntry is QuestionnaireRadioButton radioButton)) continue;

                    result += GetValueStrategy(radioButton, extractStrategy);
                }
            }

            // The invariant culture always gives a dot decimal, as in "3.75".
            Value.Value = result.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns 0 for a button with no area, or for a button whose area differs from this
        /// output's non-empty area; an empty output area accepts all areas. Only integer answers
        /// count, and area "F" is weighted by 1.25: an answer "3" in area "F" adds 3.75, while "3"
        /// elsewhere adds 3, and "2.5" or blank adds 0.
        /// </summary>
        private double GetValueStrategy(
            QuestionnaireRadioButton radioButton,
            Func<QuestionnaireRadioButton, string> extractStrategy)
        {
            var rbArea = radioButton.RawQuestion.Area;
            var resultsArea = RawQuestion.Area;

            if (string.IsNullOrEmpty(rbArea))
                return 0;

            if (!string.IsNullOrEmpty(resultsArea))
                if (resultsArea != rbArea)
                    return 0;

            if (!int.TryParse(extractStrategy(radioButton), out int answerValue))
                return 0;

            if (rbArea == "F")
                return answerValue * 1.25;

            return answerValue;
        }
    }
}
