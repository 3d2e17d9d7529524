/*
 * Groups a radio question with a text follow-up, showing the follow-up as the second child only
 * while the radio value is "1". The blueprint builds both children, and the group's Build adds the
 * radio first. A radio value of "0" removes the follow-up, while a blank or any other value leaves
 * the children as they are.
 */
using System;
using System.Collections.Generic;
using Prinonor.Common.Debugging;
using Prinonor.Questionnaire.Blueprint;
using Prinonor.Questionnaire.Instance;
using AlsaNix.Core.Models.Database.User.Questionnaire;
using AlsaNix.Core.Preparer.QuestionMatcher;
using Instance = Prinonor.Questionnaire.Instance;

namespace AlsaNix.Core.Models.ViewItems.Questionnaire.Items
{
    public class QuestionnaireDiagnosticGroup : QuestionnaireGroup, ITallevioQuestion
    {
        public bool IsEditable => true;
        public Question RawQuestion => MainQuestion.RawQuestion;
        public AnswerSource Source { get; set; }

        /// <summary>
        /// Held even while it is out of the group, so re-adding it brings back the same instance
        /// with its typed text.
        /// </summary>
        private QuestionnaireTextInput _dependentQuestion;
        public QuestionnaireRadioButton MainQuestion;

        public QuestionnaireDiagnosticGroup(Instance.IQuestionnaireEntry parent) : base(parent)
        {
        }

        /// <summary>
        /// The handler is attached before the first call, and OnFieldsChanged runs once at the end
        /// so a loaded answer of "1" shows the follow-up at once.
        /// </summary>
        private void Build(QuestionnaireRadioButton mainQuestion, QuestionnaireTextInput dependentQuestion)
        {
            MainQuestion = mainQuestion;
            MainQuestion.Value.ImmediateChanged += OnFieldsChanged;

            _dependentQuestion = dependentQuestion;

            Add(MainQuestion);
            OnFieldsChanged(null, null);
        }

        private void OnFieldsChanged(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(MainQuestion.Value.Value))
                return;

            if ("0".Equals(MainQuestion.Value.Value))
            {
                // Two children means the follow-up sits at index 1 after the radio.
                if (Count == 2)
                    RemoveAt(1);
            }
            else if ("1".Equals(MainQuestion.Value.Value))
            {
                // Adds only while the follow-up is missing, so a "1" after a cleared "1" does not
                // add it twice.
                if (Count == 1)
                    Add(_dependentQuestion);
            }
        }

        /// <summary>
        /// Does nothing, so an external value is not applied to either child.
        /// </summary>
        public void SetAnswerValue(string value)
        {
        }

        public class Blueprint : IQuestionnaireEntryBlueprint
        {
            Question _rawQuestion;

            public QuestionnaireRadioButton.Blueprint MainQuestion { get; }
            public List<IQuestionMatcher> SubQuestions { get; } = new List<IQuestionMatcher>();
            public List<IQuestionnaireEntryBlueprint> QuestionBlueprints = new List<IQuestionnaireEntryBlueprint>();

            public Blueprint(Question rawQuestion, QuestionnaireRadioButton.Blueprint mainQuestion,
                IQuestionMatcher subQuestionMatcher)
            {
                _rawQuestion = rawQuestion;
                MainQuestion = mainQuestion;
                SubQuestions.Add(subQuestionMatcher);
            }

            /// <summary>
            /// Appends the entries and logs the count from before the append.
            /// </summary>
            internal void AddQuestionBlueprints(IEnumerable<IQuestionnaireEntryBlueprint> questions)
            {
                Logger.Info(QuestionBlueprints.Count.ToString());
                QuestionBlueprints.AddRange(questions);
            }

            /// <summary>
            /// Only the first entry of QuestionBlueprints is built, so at least one must be added
            /// first or indexing throws. An entry that is not a text input becomes null through the
            /// cast.
            /// </summary>
            public IQuestionnaireEntry Build(IQuestionnaireEntry parent)
            {
                var group = new QuestionnaireDiagnosticGroup(parent);

                group.Build(MainQuestion.Build(group) as QuestionnaireRadioButton,
                    QuestionBlueprints[0].Build(group) as QuestionnaireTextInput);
                return group;
            }
        }
    }
}
