/*
 * A read-only entry that displays the raw question's complete title and holds no answer of its
 * own.
 */
using Prinonor.Questionnaire.Blueprint;
using Prinonor.Questionnaire.Instance;
using Prinonor.Questionnaire.MvvmCross.Fields;
using AlsaNix.Core.Extensions;
using AlsaNix.Core.Models.Database.User.Questionnaire;
using AlsaNix.Core.Preparer.QuestionMatcher;

namespace AlsaNix.Core.Models.ViewItems.Questionnaire.Items
{
	public class QuestionnaireTextOutput : QuestionnaireEntry, ITallevioQuestion
	{
		public bool IsEditable => false;

		public QuestionnaireTextOutput(Question rawQuestion, IQuestionnaireEntry parent) : base(parent)
		{
			RawQuestion = rawQuestion;
		}

		public Question RawQuestion { get; }
		public string Text => RawQuestion.CompleteTitle();

		public AnswerSource Source { get; set; }
		
		/// <summary>
		/// Values passed in are discarded, so group-wide answer resets leave this entry unchanged.
		/// </summary>
		public void SetAnswerValue(string value)
		{
		}

		/// <summary>
		/// Implements the interface directly rather than TallevioQuestionBlueprint, so loops that
		/// set Source on blueprints skip it.
		/// </summary>
		public class Blueprint : IQuestionnaireEntryBlueprint
		{
			private readonly Question _rawQuestion;

			public Blueprint(Question rawQuestion)
			{
				_rawQuestion = rawQuestion;
			}

			public IQuestionnaireEntry Build(IQuestionnaireEntry parent) => new QuestionnaireTextOutput(_rawQuestion, parent);
		}


	}
}
