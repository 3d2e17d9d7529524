/*
 * Predicate deciding whether a raw Question fits this matcher.
 */
using AlsaNix.Core.Models.Database.User.Questionnaire;

namespace AlsaNix.Core.Preparer.QuestionMatcher
{
	public interface IQuestionMatcher
	{
		bool Matches(Question rawQuestion);
	}
}
