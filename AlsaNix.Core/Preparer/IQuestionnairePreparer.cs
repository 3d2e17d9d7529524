using AlsaNix.Core.Models.ViewItems.Questionnaire;

namespace AlsaNix.Core.Preparer
{
	/// <summary>
	/// Turns the raw questions and answers of a form into the questionnaire shown page by page.
	/// </summary>
	public interface IQuestionnairePreparer : IPreparer<QuestionnairePrepareParameter, TallevioQuestionnaire>
	{
	}
}
