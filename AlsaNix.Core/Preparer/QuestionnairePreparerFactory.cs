/*
 * Serves the single forms preparer for every request, whatever questionnaire type and number are
 * passed in.
 */
using AlsaNix.Core.Extensions;
using AlsaNix.Core.Services.Questionnaire;
using Prinonor.Common;

namespace AlsaNix.Core.Preparer
{
    /// <summary>
    ///     Returns the preparer for questionnaires.
    /// </summary>
    public class QuestionnairePreparerFactory : IQuestionnairePreparerFactory
    {
        /// <inheritdoc />
        public QuestionnairePreparerFactory(QuestionnaireFormsPreparer formsPreparer)
        {
            mdsPreparer = formsPreparer.NotNull();
        }
        
        /// <inheritdoc />
        public IQuestionnairePreparer Get((QuestionnaireType, int) parameter)
        {
            // The tuple is ignored, so all callers share one preparer instance and its question
            // preparer chain.
            return mdsPreparer;
        }
        
        readonly IQuestionnairePreparer mdsPreparer;
    }
}
