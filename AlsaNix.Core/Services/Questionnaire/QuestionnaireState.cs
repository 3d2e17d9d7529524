/*
 * Whether a questionnaire is new, existing, unfinished or locked.
 */
namespace AlsaNix.Core.Services.Questionnaire
{
	public enum QuestionnaireState
	{
		New,
		Existing,
		Unfinished,
		Locked
	}
}
