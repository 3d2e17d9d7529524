/*
 * Asks its preparers in the given order and returns the first non-null result. It returns null
 * when all of them return null or the list is empty.
 */
using System.Collections.Generic;
using System.Linq;
using Prinonor.Common;
using Prinonor.Questionnaire.Blueprint;
using AlsaNix.Core.Models.Database.User.Questionnaire;

namespace AlsaNix.Core.Preparer
{
    public class OverwritableQuestionPreparer : IQuestionPreparer
    {
        private readonly List<IQuestionPreparer> _preparers;

        public OverwritableQuestionPreparer(params IQuestionPreparer[] preparers)
        {
            _preparers = preparers == null ? new List<IQuestionPreparer>() : new List<IQuestionPreparer>(preparers);
        }

        public IEnumerable<IQuestionnaireEntryBlueprint> Prepare(Question rawQuestion, Answer rawAnswer, QuestionnairePrepareParameter parameter)
        {
            foreach (var preparer in _preparers)
            {
                // ToList materializes each result once; an empty list is not null and therefore
                // ends the search.
                var result = preparer.Prepare(rawQuestion, rawAnswer, parameter)?.ToList();

                if (result != null) return result;
            }

            return null;
        }
    }
}
