/*
 * Matches questions with no Headline, or whose complete title trims to just "()". The Headline
 * test runs first, so CompleteTitle is called only when a headline exists.
 */
using System;
using AlsaNix.Core.Extensions;
using AlsaNix.Core.Models.Database.User.Questionnaire;

namespace AlsaNix.Core.Preparer.QuestionMatcher
{
	internal class EmptyTitleMatcher : IQuestionMatcher
	{
		public bool Matches(Question rawQuestion, Answer rawAnswer, QuestionnairePrepareParameter parameter)
		{
			return Matches(rawQuestion);
		}

		public bool Matches(Question rawQuestion)
		{
			return
				string.IsNullOrEmpty(rawQuestion.Headline) ||
				rawQuestion.CompleteTitle().Trim().Equals("()");
		}
	}
}
