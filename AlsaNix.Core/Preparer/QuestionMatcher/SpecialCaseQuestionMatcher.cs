using AlsaNix.Core.Models.Database.User.Questionnaire;

namespace AlsaNix.Core.Preparer.QuestionMatcher
{
	/// <summary>
	/// Icode is optional. When it is null, only Item has to match.
	/// </summary>
	internal class SpecialCaseQuestionMatcher : IQuestionMatcher
	{
		public SpecialCaseQuestionMatcher(string item, string icode)
		{
			Item = item;
			Icode = icode;
		}

		public SpecialCaseQuestionMatcher(string item)
		{
			Item = item;
		}

		public string Item { get; }
		public string Icode { get; }

		public bool Matches(Question rawQuestion)
		{
			var itemMatches = Item?.Equals(rawQuestion.Item);
			var icodeMatches = Icode?.Equals(rawQuestion.ICode);
			// icodeMatches is null when Icode is null, and "!= false" accepts that case. A null Item
			// always fails.
			if ((itemMatches == true) && (icodeMatches != false)) return true;
			return false;
		}

		public override string ToString()
		{
			return GetType().Name + " (item: " + Item + ", icode: " + Icode + ")";
		}
	}
}
