/*
 * Hands preparation to a preparer chosen by the question's QType. The preparers are held in a
 * dictionary, filled at construction or through Add and the set-only indexer.
 */
using System.Collections.Generic;
using Prinonor.Common;
using Prinonor.Questionnaire.Blueprint;
using AlsaNix.Core.Models.Database.User.Questionnaire;

namespace AlsaNix.Core.Preparer
{
	public class TypeMappedQuestionPreparer : IQuestionPreparer
	{
		private readonly IDictionary<int, IQuestionPreparer> _preparerMapping;

		public TypeMappedQuestionPreparer()
		{
			_preparerMapping = new Dictionary<int, IQuestionPreparer>();
		}

		public TypeMappedQuestionPreparer(IDictionary<int, IQuestionPreparer> preparerMapping)
		{
			_preparerMapping = preparerMapping.NotNull();
		}

		public IQuestionPreparer this[int type]
		{
			set => Add(type, value);
		}

		public void Add(int type, IQuestionPreparer preparer)
		{
			// Assigning by key replaces any earlier preparer for the same type instead of throwing
			// on a duplicate.
			_preparerMapping[type] = preparer;
		}

		public IEnumerable<IQuestionnaireEntryBlueprint> Prepare(Question rawQuestion, Answer rawAnswer,
			QuestionnairePrepareParameter parameter)
		{
			// QType.Value throws InvalidOperationException when QType is null. An unmapped type
			// returns null, not an empty sequence as SkipQuestionPreparer does.
			if (_preparerMapping.TryGetValue(rawQuestion.QType.Value, out var preparer))
				return preparer.Prepare(rawQuestion, rawAnswer, parameter);
			return null;
		}
	}
}
