/*
 * Matches a question by its area together with its sequence and sub-sequence numbers. The
 * sub-number comes either as an int, defaulting to 0, or as a letter mapped to 1 through 26. The
 * three-argument Matches ignores the answer and the parameter.
 */
using Prinonor.Common;
using AlsaNix.Core.Models.Database.User.Questionnaire;

namespace AlsaNix.Core.Preparer.QuestionMatcher
{
	public class AreaQuestionMatcher : IQuestionMatcher
	{
		private readonly string _area;
		private readonly int _sequenceNumber;
		private readonly int _subSequenceNumber;

		public AreaQuestionMatcher(string area, int sequenceNumber, int subSequenceNumber = 0)
		{
			_area = area;
			_sequenceNumber = sequenceNumber;
			_subSequenceNumber = subSequenceNumber;
		}

		public AreaQuestionMatcher(string area, int sequenceNumber, char subSequenceNumber)
		{
			_area = area;
			_sequenceNumber = sequenceNumber;
			// 'a' maps to 1 and 'c' to 3 ('c' − 'a' + 1).
			_subSequenceNumber = subSequenceNumber - 'a' + 1;
			// Checks the converted value, so 'a'..'z' pass (1..26). Characters below 'a' give
			// zero or negative values and fail.
			Prinonor.Common.SimpleContracts.Requires((_subSequenceNumber >= 1) && (_subSequenceNumber <= 'z' - 'a' + 1),
				"Incorrect value for subSequenceNumber");
		}

		public bool Matches(Question rawQuestion, Answer rawAnswer, QuestionnairePrepareParameter parameter)
		{
			return Matches(rawQuestion);
		}

		public bool Matches(Question rawQuestion)
		{
			// All three values must be equal. String == compares by value, so two null areas also
			// match.
			return rawQuestion.Area == _area && rawQuestion.Nr == _sequenceNumber &&
			       rawQuestion.Subnr == _subSequenceNumber;
		}

		public override string ToString()
		{
			// This text appears in logs, for example in the FindField miss warning.
			return $"{nameof(AreaQuestionMatcher)}({_area}, {_sequenceNumber}, {_subSequenceNumber})";
		}
	}
}
