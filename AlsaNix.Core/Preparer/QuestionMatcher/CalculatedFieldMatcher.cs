/*
 * Matches questions whose QType is 5. Both overloads give the same result, and the answer and
 * parameter are ignored.
 */
using AlsaNix.Core.Models.Database.User.Questionnaire;

namespace AlsaNix.Core.Preparer.QuestionMatcher
{
	public class CalculatedFieldMatcher : IQuestionMatcher
	{
		public bool Matches(Question rawQuestion, Answer rawAnswer, QuestionnairePrepareParameter parameter)
		{
			return Matches(rawQuestion);
		}

		public bool Matches(Question rawQuestion)
		{
			return rawQuestion.QType == 5;
		}
	}
}
