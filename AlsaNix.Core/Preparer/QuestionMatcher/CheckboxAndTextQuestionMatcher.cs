/*
 * Matches questions that are checkboxes and whose content type is RasterAndText; only the
 * question-only Matches is defined here.
 */
using AlsaNix.Core.Extensions;
using AlsaNix.Core.Models.Database.User.Questionnaire;

namespace AlsaNix.Core.Preparer.QuestionMatcher
{
	public class CheckboxAndTextQuestionMatcher : IQuestionMatcher
	{
		public bool Matches(Question rawQuestion)
		{
			return rawQuestion.GetContentType() == ContentType.RasterAndText && rawQuestion.QType == QuestionType.Checkbox;
		}
	}
}
