/*
 * Questionnaire whose root is a QuestionnairePage. It exposes a page count, a completion check and
 * a lookup of fields by question matcher. Both queries walk every entry through Root.Iterate().
 */
using System.Linq;
using Prinonor.Common.Debugging;
using Prinonor.Questionnaire.Instance;
using AlsaNix.Core.Models.Database;
using AlsaNix.Core.Preparer.QuestionMatcher;

namespace AlsaNix.Core.Models.ViewItems.Questionnaire
{
	public class TallevioQuestionnaire : BaseQuestionnaire
	{
		public TallevioQuestionnaire(QuestionnairePage root)
			: base(root)
		{
		}

		public new QuestionnairePage Root => (QuestionnairePage) base.Root;

		public int PageCount => Root.Count;

		public bool IsCompleted()
		{
			// Only the first saveable question's transfer code decides completion, and both
			// Complete and CompleteAndReadyToSync count as done. A questionnaire with no saveable
			// question counts as complete.
			var firstSaveableQuestion = Root.Iterate().OfType<ITallevioSaveableQuestion>()
				.FirstOrDefault();
			if (firstSaveableQuestion == null)
				return true;
			return firstSaveableQuestion.RawAnswer.Codtr == TransferCode.Questionnaire.Complete || firstSaveableQuestion.RawAnswer.Codtr == TransferCode.Questionnaire.CompleteAndReadyToSync;
		}

		internal T FindField<T>(IQuestionMatcher matcher)
			where T : class, IQuestionnaireEntry
		{
			// Returns the first entry of type T whose RawQuestion the matcher accepts. Entries
			// that are not saveable questions never match.
			var field = Root.Iterate().OfType<T>()
				.FirstOrDefault(item =>
				{
					var question = item as ITallevioSaveableQuestion;
					return (question != null) && matcher.Matches(question.RawQuestion);
				});

			// A miss is logged as a warning and null is returned, so callers must handle null.
			if (field == null)
			{
				Logger.Warning($"Could not find date field {matcher}!");
			}

			return field;
		}
	}
}
