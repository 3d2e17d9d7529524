/*
 * Wraps fixed blueprints or delegates so that any kind of preparation logic ends up as one
 * PrepareActions delegate. Each constructor chains down to the PrepareActions one, and Prepare
 * just calls the stored delegate with its three arguments.
 */
using System.Collections.Generic;
using Prinonor.Common;
using Prinonor.Questionnaire.Blueprint;
using AlsaNix.Core.Models.Database.User.Questionnaire;

namespace AlsaNix.Core.Preparer
{
    public class ActionQuestionPreparer : IQuestionPreparer
    {
        public delegate IQuestionnaireEntryBlueprint PrepareAction(Question rawQuestion, Answer rawAnswer, QuestionnairePrepareParameter parameter);
        public delegate IEnumerable<IQuestionnaireEntryBlueprint> PrepareActions(Question rawQuestion, Answer rawAnswer, QuestionnairePrepareParameter parameter);
        
        private readonly PrepareActions _factory;

        /// <summary>
        /// The result is a one-element array, so the factory's single blueprint always comes back
        /// as a sequence of exactly one item.
        /// </summary>
        public ActionQuestionPreparer(PrepareAction factory)
            : this(new PrepareActions((q, a, param) => new[] { factory(q, a, param) }))
        {
            factory.RequiresNotNull();
        }

        /// <summary>
        /// The same blueprint instance is returned for every question, whatever question, answer or
        /// parameter is passed.
        /// </summary>
        public ActionQuestionPreparer(IQuestionnaireEntryBlueprint blueprint)
            : this(new PrepareAction((q, a, param) => blueprint))
        {
            blueprint.RequiresNotNull();
        }

        public ActionQuestionPreparer(IEnumerable<IQuestionnaireEntryBlueprint> blueprints)
            : this(new PrepareActions((q, a, param) => blueprints))
        {
            blueprints.RequiresNotNull();
        }

        public ActionQuestionPreparer(PrepareActions factory)
        {
            _factory = factory.NotNull();
        }
        
        public IEnumerable<IQuestionnaireEntryBlueprint> Prepare(Question rawQuestion, Answer rawAnswer, QuestionnairePrepareParameter parameter)
        {
            return _factory(rawQuestion, rawAnswer, parameter);
        }
    }
}
