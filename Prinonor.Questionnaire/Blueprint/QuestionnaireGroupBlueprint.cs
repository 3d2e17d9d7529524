/*
 * Abstract recipe for a group entry: a subclass creates the concrete QuestionnaireGroup, then each
 * child blueprint builds its entry with that group as parent, and the results are added in list
 * order. Enumerating the blueprint walks its child blueprints rather than built entries.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Prinonor.Questionnaire.Instance;

namespace Prinonor.Questionnaire.Blueprint
{
    public abstract class QuestionnaireGroupBlueprint : IQuestionnaireEntryBlueprint, IEnumerable<IQuestionnaireEntryBlueprint>
    {
        private readonly List<IQuestionnaireEntryBlueprint> _questions;

        protected QuestionnaireGroupBlueprint(List<IQuestionnaireEntryBlueprint> questions = null)
        {
            // A null list starts empty; a passed list is stored as is, so the caller's later
            // changes to it are seen here.
            _questions = questions ?? new List<IQuestionnaireEntryBlueprint>();
        }

        public void AddRange(IEnumerable<IQuestionnaireEntryBlueprint> questions)
        {
            _questions.AddRange(questions);
        }

        protected abstract QuestionnaireGroup BuildGroup(IQuestionnaireEntry parent);

        private QuestionnaireGroup FillQuestions(QuestionnaireGroup group)
        {
            // The group has to exist before the children are built so each child receives it as
            // parent; all children go in through one AddRange, so a single change event fires.
            group.AddRange(_questions.Select(q => q.Build(group)));
            return group;
        }

        public IQuestionnaireEntry Build(IQuestionnaireEntry parent)
        {
            return FillQuestions(BuildGroup(parent));
        }

        public IEnumerator<IQuestionnaireEntryBlueprint> GetEnumerator()
        {
            return _questions.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _questions.GetEnumerator();
        }
    }
}
