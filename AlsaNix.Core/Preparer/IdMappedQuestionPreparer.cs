/*
 * Routes a question to the preparer registered for its exact Id. It returns null when none is
 * registered, so that a surrounding preparer can try something else.
 */
using System.Collections.Generic;
using Prinonor.Common;
using Prinonor.Questionnaire.Blueprint;
using AlsaNix.Core.Models.Database.User.Questionnaire;

namespace AlsaNix.Core.Preparer
{
    public class IdMappedQuestionPreparer : IQuestionPreparer
    {
        private readonly IDictionary<long, IQuestionPreparer> _preparerMapping;

        public IdMappedQuestionPreparer()
        {
            _preparerMapping = new Dictionary<long, IQuestionPreparer>();
        }

        public IdMappedQuestionPreparer(IDictionary<long, IQuestionPreparer> preparerMapping)
        {
            _preparerMapping = preparerMapping.NotNull();
        }

        /// <summary>
        /// Write-only indexer that allows initializer syntax such as [42] = preparer; it forwards
        /// to Add.
        /// </summary>
        public IQuestionPreparer this[long id]
        {
            set { Add(id, value); }
        }

        public void Add(long id, IQuestionPreparer preparer)
        {
            // Assigning by key replaces an earlier preparer for the same id instead of throwing.
            _preparerMapping[id] = preparer;
        }

        public IEnumerable<IQuestionnaireEntryBlueprint> Prepare(Question rawQuestion, Answer rawAnswer, QuestionnairePrepareParameter parameter)
        {
            if (_preparerMapping.TryGetValue(rawQuestion.Id, out var preparer))
            {
                return preparer.Prepare(rawQuestion, rawAnswer, parameter);
            }

            return null;
        }
    }
}
