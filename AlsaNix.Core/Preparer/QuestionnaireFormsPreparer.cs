/*
 * Specializes the base preparer for answers of exactly type Answer, using a fixed chain of
 * question preparers in which questions matched by CalculatedFieldMatcher get an
 * ActionQuestionPreparer built on TextCalculatedOutput. After the base Prepare has built the
 * questionnaire, the LastChance override walks the top-level groups and has each updateable
 * question set its value from the finished questionnaire. This is the one-time counterpart to the
 * NotifyChange calls the base makes on every update action.
 */
using System.Linq;
using AlsaNix.Core.Models.Database.User.Questionnaire;
using AlsaNix.Core.Models.ViewItems.Questionnaire;
using AlsaNix.Core.Models.ViewItems.Questionnaire.Items;
using static AlsaNix.Core.Models.ViewItems.Questionnaire.Items.Blueprints;
using AlsaNix.Core.Preparer.QuestionMatcher;
using Prinonor.Common;
using Prinonor.Questionnaire.Instance;

namespace AlsaNix.Core.Preparer
{
    /// <summary>
    ///     Questionnaire Preparer using MDS Raw Data Types.
    /// </summary>
    public class QuestionnaireFormsPreparer : QuestionnaireBasePreparer<Answer>
    {
        /// <inheritdoc />
        public QuestionnaireFormsPreparer() :
            base(
                new FallbackQuestionPreparer(
                    new OverwritableQuestionPreparer(
                        new QuestionCustomizerPreparer
                        {
                            [new CalculatedFieldMatcher()] = new ActionQuestionPreparer(TextCalculatedOutput)
                        }
                    )))
        {
        }

        /// <summary>
        ///     Overrides LastChance from <see cref="QuestionnaireBasePreparer{AnswerType}" />.
        /// </summary>
        /// <param name="questionnaire">Questionnaire.</param>
        public override void LastChance(TallevioQuestionnaire questionnaire)
        {
            base.LastChance(questionnaire);
            var root = questionnaire.Root;
            // A null root means there are no groups, so there is nothing to set.
            if (root == null)
                return;

            foreach (var item in root)
                if (item is QuestionnaireGroup block)
                    UpdateUpdateableQuestions(questionnaire, block);
        }

        /// <summary>
        /// Only direct children of the group are visited, so updateable questions nested inside
        /// deeper groups are not set here.
        /// </summary>
        static void UpdateUpdateableQuestions(TallevioQuestionnaire questionnaire, QuestionnaireGroup block)
        {
            foreach (var it in block)
                if (it is IUpdateableQuestion u)
                    u.SetValue(questionnaire);
        }

        /// <inheritdoc />
        protected override void PrepareRawAnswer(Question rawBasisFrage, Answer rawAnswer,
            QuestionnairePrepareParameter parameter)
        {
            // This only delegates to the base hook, which is empty, so answers pass through
            // unchanged.
            base.PrepareRawAnswer(rawBasisFrage, rawAnswer, parameter);
        }
    }
}
