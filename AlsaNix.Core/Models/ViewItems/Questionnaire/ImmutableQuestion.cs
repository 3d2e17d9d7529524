/*
 * Base for questionnaire entries that can never be edited: IsEditable is fixed at false and
 * SetAnswerValue ignores its input.
 */
using Prinonor.Questionnaire.Instance;
using AlsaNix.Core.Models.Database.User.Questionnaire;
using AlsaNix.Core.Models.ViewItems.Questionnaire.Items;

namespace AlsaNix.Core.Models.ViewItems.Questionnaire
{
	public abstract class ImmutableQuestion : QuestionnaireEntry, ITallevioQuestion
	{
		protected ImmutableQuestion(IQuestionnaireEntry parent)
			: base(parent)
		{
		}

		public Question RawQuestion { get; }
		public AnswerSource Source { get; set; }

		public bool IsEditable => false;

		/// <summary>
		/// Accepts any value and discards it, so no answer changes through this path.
		/// </summary>
		public void SetAnswerValue(string value)
		{
		}
	}
}
