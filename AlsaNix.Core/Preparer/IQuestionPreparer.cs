/*
 * Turns one raw Question and its Answer, under the given parameter, into entry blueprints. The
 * result is a sequence, so one question may yield several entries or none.
 */
using System.Collections.Generic;
using Prinonor.Common.Debugging;
using Prinonor.Common.Extensions;
using Prinonor.Questionnaire.Blueprint;
using AlsaNix.Core.Models.Database.User.Questionnaire;
using AlsaNix.Core.Models.ViewItems.Questionnaire;

namespace AlsaNix.Core.Preparer
{
	public interface IQuestionPreparer
	{
		IEnumerable<IQuestionnaireEntryBlueprint> Prepare(Question rawQuestion, Answer rawAnswer, QuestionnairePrepareParameter parameter);
	}
}
