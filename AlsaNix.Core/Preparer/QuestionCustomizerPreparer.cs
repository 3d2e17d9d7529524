/*
 * Chooses a preparer by testing matchers in insertion order. Implementing IEnumerable and Add lets
 * the class be filled with collection initializers. The indexers append entries, wrapping a string
 * or a string pair in a SpecialCaseQuestionMatcher.
 */
using System.Collections;
using System.Collections.Generic;
using Prinonor.Questionnaire.Blueprint;
using AlsaNix.Core.Models.Database.User.Questionnaire;
using AlsaNix.Core.Preparer.QuestionMatcher;

namespace AlsaNix.Core.Preparer
{
    class QuestionCustomizerPreparer : IQuestionPreparer, IEnumerable<(IQuestionMatcher, IQuestionPreparer)>
    {
        private readonly List<(IQuestionMatcher, IQuestionPreparer)> _matchers = new List<(IQuestionMatcher, IQuestionPreparer)>();

        public void Add((IQuestionMatcher, IQuestionPreparer) matcher)
        {
            _matchers.Add(matcher);
        }

        /// <summary>
        /// Setting an indexer twice for the same matcher appends a second entry instead of
        /// replacing the first, so the earlier entry keeps precedence.
        /// </summary>
        public IQuestionPreparer this[IQuestionMatcher matcher]
        {
            set => Add((matcher, value));
        }

        public IQuestionPreparer this[(string, string) matcher]
        {
            set => Add((new SpecialCaseQuestionMatcher(matcher.Item1, matcher.Item2), value));
        }

        public IQuestionPreparer this[string matcher]
        {
            set => Add((new SpecialCaseQuestionMatcher(matcher), value));
        }

        public IEnumerator<(IQuestionMatcher, IQuestionPreparer)> GetEnumerator() => _matchers.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _matchers.GetEnumerator();

        public IEnumerable<IQuestionnaireEntryBlueprint> Prepare(Question rawQuestion, Answer rawAnswer, QuestionnairePrepareParameter parameter)
        {
            foreach (var (matcher, preparer) in _matchers)
            {
                // The first matching entry decides: its result is returned even when it is null,
                // and later entries are not consulted.
                if (matcher.Matches(rawQuestion))
                {
                    return preparer.Prepare(rawQuestion, rawAnswer, parameter);
                }
            }

            return null;
        }
    }
}
