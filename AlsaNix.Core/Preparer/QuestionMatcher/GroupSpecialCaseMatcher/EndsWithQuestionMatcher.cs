/*
 * Matches questions whose Item and ICode both end with the given suffixes. An empty suffix matches
 * anything, so an icode suffix of "" leaves only the Item test. A null Item or ICode on the
 * question throws.
 */
using AlsaNix.Core.Models.Database.User.Questionnaire;

namespace AlsaNix.Core.Preparer.QuestionMatcher.GroupSpecialCaseMatcher
{
	internal class EndsWithQuestionMatcher : IQuestionMatcher
	{
		private readonly string itemText;
		private readonly string icodeText;

		public EndsWithQuestionMatcher(string itemText, string icodeText)
		{
			this.itemText = itemText;
			this.icodeText = icodeText;
		}

		public bool Matches(Question rawQuestion, Answer rawAnswer, QuestionnairePrepareParameter parameter)
		{
			return Matches(rawQuestion);
		}

		public bool Matches(Question rawQuestion)
		{
			return rawQuestion.Item.EndsWith(itemText) && rawQuestion.ICode.EndsWith(icodeText);
		}
	}
}
