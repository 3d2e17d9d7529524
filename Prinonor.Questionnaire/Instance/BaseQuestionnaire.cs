/*
 * Questionnaire that only wraps a root entry fixed at construction and exposes it.
 */
using Prinonor.Questionnaire.Instance;

namespace Prinonor.Questionnaire.Instance
{
    public class BaseQuestionnaire : IQuestionnaire
    {
        public BaseQuestionnaire(IQuestionnaireEntry root)
        {
            Root = root;
        }

        public IQuestionnaireEntry Root { get; }
    }
}
