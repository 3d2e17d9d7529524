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
			var check1 = Item?.Equals(rawQuestion.Item);
			var check2 = Icode?.Equals(rawQuestion.ICode);
			// check2 is null when Icode is null, and "!= false" accepts that case. A null Item
			// always fails.
			if ((check1 == true) && (check2 != false)) return true;
			return false;
		}

		public override string ToString()
		{
			return GetType().Name + " (item: " + Item + ", icode: " + Icode + ")";
		}
	}
}
