/*
 * Matches questions whose content type, as returned by GetContentType, is Float. The overload
 * taking an answer and parameter ignores both and delegates.
 */
using AlsaNix.Core.Extensions;
using AlsaNix.Core.Models.Database.User.Questionnaire;

namespace AlsaNix.Core.Preparer.QuestionMatcher.ContentTypeMatcher
{
	internal class FloatQuestionMatcher : IQuestionMatcher
	{
		public bool Matches(Question rawQuestion, Answer rawAnswer, QuestionnairePrepareParameter parameter)
		{
			return Matches(rawQuestion);
		}

		public bool Matches(Question rawQuestion)
		{
			return rawQuestion.GetContentType() == ContentType.Float;
		}
	}
}
