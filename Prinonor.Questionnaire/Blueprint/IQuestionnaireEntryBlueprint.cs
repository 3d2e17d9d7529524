/*
 * Contract for a recipe that builds one entry under a given parent entry.
 */
using Prinonor.Questionnaire.Instance;

namespace Prinonor.Questionnaire.Blueprint
{
    public interface IQuestionnaireEntryBlueprint
    {
        IQuestionnaireEntry Build(IQuestionnaireEntry parent);
    }
}
