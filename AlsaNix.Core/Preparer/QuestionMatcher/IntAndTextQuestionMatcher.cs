/*
 * Matches questions whose content type is IntAndText; only the question-only Matches overload is
 * defined here.
 */
using AlsaNix.Core.Extensions;
using AlsaNix.Core.Models.Database.User.Questionnaire;

namespace AlsaNix.Core.Preparer.QuestionMatcher
{
	public class IntAndTextQuestionMatcher : IQuestionMatcher
	{
		public bool Matches(Question rawQuestion)
		{
			return rawQuestion.GetContentType() == ContentType.IntAndText;
		}
	}
}
