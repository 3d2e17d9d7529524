/*
 * Base tree node for questionnaire entries: a change notification fires on the node and then
 * climbs through each parent, and it can be held back while a DeferEvents scope is open. Iterate,
 * Validate and ValidateSelf default to nothing, so leaf entries need not override them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prinonor.Questionnaire.Validation;

namespace Prinonor.Questionnaire.Instance
{
    public class QuestionnaireEntry : IQuestionnaireEntry
    {
        private bool _eventsBlocked;
        private bool _eventsWaiting;

        public QuestionnaireEntry(IQuestionnaireEntry parent)
        {
            Parent = parent;
        }

        public IQuestionnaireEntry Parent { get; }

        public IDisposable DeferEvents()
        {
            return new EventDeferrer(this);
        }

        public event EventHandler OnContentChanged;

        public void TriggerChangedEvent()
        {
            // While deferred, repeated triggers collapse into one flag, so three changes inside a
            // scope produce a single event when the scope is disposed.
            if (_eventsBlocked)
                _eventsWaiting = true;
            else
            {
                OnContentChanged?.Invoke(this, EventArgs.Empty);
                // Climbing the chain means a change deep in the tree also reaches listeners on
                // every ancestor.
                Parent?.TriggerChangedEvent();
            }
        }

        public virtual IEnumerable<IQuestionnaireEntry> Iterate()
        {
            return Enumerable.Empty<IQuestionnaireEntry>();
        }

        public virtual IEnumerable<QuestionValidationError> Validate()
        {
            return Enumerable.Empty<QuestionValidationError>();
        }

        public virtual void ValidateSelf()
        {
        }

        /// <summary>
        /// Blocks events when created; on Dispose it unblocks before replaying, so the replayed
        /// TriggerChangedEvent actually fires and bubbles instead of just setting the flag again.
        /// </summary>
        private class EventDeferrer : IDisposable
        {
            private readonly QuestionnaireEntry _questionnaireEntry;

            public EventDeferrer(QuestionnaireEntry questionnaireEntry)
            {
                _questionnaireEntry = questionnaireEntry;
                _questionnaireEntry._eventsBlocked = true;
            }

            public void Dispose()
            {
                _questionnaireEntry._eventsBlocked = false;
                if (_questionnaireEntry._eventsWaiting)
                {
                    _questionnaireEntry._eventsWaiting = false;
                    _questionnaireEntry.TriggerChangedEvent();
                }
            }
        }
    }
}
