/*
 * Entry holding an ordered list of child entries; each mutating call updates the list and then
 * raises one change event, which bubbles to the ancestors. Plain enumeration yields direct
 * children only, while Iterate flattens the whole subtree beneath the group.
 */
using System.Collections;
using System.Collections.Generic;

namespace Prinonor.Questionnaire.Instance
{
    public class QuestionnaireGroup : QuestionnaireEntry, IEnumerable<IQuestionnaireEntry>
    {
        private readonly List<IQuestionnaireEntry> _questions;

        public QuestionnaireGroup(IQuestionnaireEntry parent)
            : base(parent)
        {
            _questions = new List<IQuestionnaireEntry>();
        }

        public int Count => _questions.Count;

        /// <summary>
        /// Out-of-range indexes throw from the underlying list, as they do for Insert and RemoveAt.
        /// </summary>
        public IQuestionnaireEntry this[int index] => _questions[index];

        public void Add(IQuestionnaireEntry question)
        {
            _questions.Add(question);
            TriggerChangedEvent();
        }

        public void Insert(int index, IQuestionnaireEntry question)
        {
            _questions.Insert(index, question);
            TriggerChangedEvent();
        }

        /// <summary>
        /// One event for the whole batch rather than one per item.
        /// </summary>
        public void AddRange(IEnumerable<IQuestionnaireEntry> questions)
        {
            _questions.AddRange(questions);
            TriggerChangedEvent();
        }

        public void RemoveAt(int index)
        {
            _questions.RemoveAt(index);
            TriggerChangedEvent();
        }

        /// <summary>
        /// Fires even when the list was already empty.
        /// </summary>
        public void Clear()
        {
            _questions.Clear();
            TriggerChangedEvent();
        }

        /// <summary>
        /// Depth-first pre-order that leaves out this group itself: children A (with its own child
        /// A1) and B yield A, A1, B.
        /// </summary>
        public override IEnumerable<IQuestionnaireEntry> Iterate()
        {
            foreach (var question in _questions)
            {
                yield return question;
                foreach (var entry in question.Iterate())
                    yield return entry;
            }
        }

        public IEnumerator<IQuestionnaireEntry> GetEnumerator()
        {
            return _questions.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _questions.GetEnumerator();
        }
    }
}
