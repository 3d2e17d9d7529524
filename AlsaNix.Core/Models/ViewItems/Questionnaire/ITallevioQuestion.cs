/*
 * Contracts for a questionnaire entry backed by a raw Question, with an editable flag and an
 * answer source. The saveable form also holds a raw Answer and builds one to store through
 * PrepareRawAnswer.
 */
using Prinonor.Questionnaire.Instance;
using AlsaNix.Core.Models.Database.User.Questionnaire;
using AlsaNix.Core.Models.ViewItems.Questionnaire.Items;

namespace AlsaNix.Core.Models.ViewItems.Questionnaire
{
	public interface ITallevioQuestion : IQuestionnaireEntry
	{
		Question RawQuestion { get; }
		void SetAnswerValue(string value);
		bool IsEditable { get; }
		AnswerSource Source { get; set; }
	}

	public interface ITallevioSaveableQuestion : ITallevioQuestion
	{
		Answer RawAnswer { get; }
		Answer PrepareRawAnswer();
	}
}
