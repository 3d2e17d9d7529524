/*
 * Contract for a questionnaire, exposing only its root entry.
 */
namespace Prinonor.Questionnaire.Instance
{
    public interface IQuestionnaire
    {
        IQuestionnaireEntry Root { get; }
    }
}
