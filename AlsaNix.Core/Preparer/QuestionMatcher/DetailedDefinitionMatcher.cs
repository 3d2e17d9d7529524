/*
 * Matches text-input questions whose Item ends with "I". A null Item or a missing QType simply
 * fails, and the extended overload ignores the answer and the parameter.
 */
using AlsaNix.Core.Models.Database.User.Questionnaire;

namespace AlsaNix.Core.Preparer.QuestionMatcher
{
	public class DetailedDefinitionMatcher : IQuestionMatcher
	{
		public bool Matches(Question rawQuestion, Answer rawAnswer, QuestionnairePrepareParameter parameter)
		{
			return Matches(rawQuestion);
		}

		public bool Matches(Question rawQuestion)
		{
			return rawQuestion.Item?.EndsWith("I") == true && rawQuestion.QType.HasValue && rawQuestion.QType.Value == QuestionType.TextInput;
		}
	}
}
