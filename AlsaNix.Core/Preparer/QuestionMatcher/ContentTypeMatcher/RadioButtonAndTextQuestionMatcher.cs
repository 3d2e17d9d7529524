/*
 * Matches questions whose content type is either RangeAndText or RasterAndText, computing the
 * content type once per call.
 */
using AlsaNix.Core.Extensions;
using AlsaNix.Core.Models.Database.User.Questionnaire;

namespace AlsaNix.Core.Preparer.QuestionMatcher.ContentTypeMatcher
{
	public class RadioButtonAndTextQuestionMatcher : IQuestionMatcher
	{
		public bool Matches(Question rawQuestion)
		{
			var contentType = rawQuestion.GetContentType();
			return (contentType == ContentType.RangeAndText) || (contentType == ContentType.RasterAndText);
		}
	}
}
