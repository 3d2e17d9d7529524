using AlsaNix.Core.Services.Questionnaire;

namespace AlsaNix.Core.Preparer
{
	/// <summary>
	/// Picks the questionnaire preparer for a questionnaire type and version.
	/// </summary>
	public interface IQuestionnairePreparerFactory : IPreparerFactory<(QuestionnaireType, int), IQuestionnairePreparer>
	{
	}
}
