/*
 * Preparer that yields no blueprints for any question. It returns an empty sequence rather than
 * null, so callers can enumerate the result directly.
 */
using System.Collections.Generic;
using System.Linq;
using Prinonor.Questionnaire.Blueprint;
using AlsaNix.Core.Models.Database.User.Questionnaire;

namespace AlsaNix.Core.Preparer
{
	public class SkipQuestionPreparer : IQuestionPreparer
	{
		public IEnumerable<IQuestionnaireEntryBlueprint> Prepare(Question rawQuestion, Answer rawAnswer,
			QuestionnairePrepareParameter parameter)
		{
			return Enumerable.Empty<IQuestionnaireEntryBlueprint>();
		}
	}
}
