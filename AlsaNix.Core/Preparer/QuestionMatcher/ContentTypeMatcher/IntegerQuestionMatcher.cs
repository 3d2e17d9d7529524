/*
 * Matches questions whose content type is SingleDigitInteger; only the question-only overload is
 * defined here.
 */
using AlsaNix.Core.Extensions;
using AlsaNix.Core.Models.Database.User.Questionnaire;

namespace AlsaNix.Core.Preparer.QuestionMatcher.ContentTypeMatcher
{
	public class IntegerQuestionMatcher : IQuestionMatcher
	{
		public bool Matches(Question rawQuestion)
		{
			return rawQuestion.GetContentType() == ContentType.SingleDigitInteger;
		}
	}
}
