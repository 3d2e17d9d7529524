/*
 * Keeps an observable collection in step with a flattened questionnaire subtree: optional leading
 * items, the connected entry itself, its descendants that pass the decider, then optional trailing
 * items. Connect drops any earlier subscription and contents, fills the collection and listens for
 * OnContentChanged; each later change rebuilds the expected list and edits the collection in place
 * rather than resetting it. Every collection access runs through SafeAccess, and Dispose
 * unsubscribes and empties the collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prinonor.Common.Collection;
using Prinonor.Questionnaire.Instance;

namespace Prinonor.Questionnaire.View
{
    public class QuestionnaireView : IDisposable
    {
        private IQuestionnaireEntry _group;

        private IEnumerable<IQuestionnaireEntry> _postItems;
        private IEnumerable<IQuestionnaireEntry> _preItems;

        public QuestionnaireView(BatchObservableCollection<IQuestionnaireEntry> collection,
            Func<IQuestionnaireEntry, bool> showViewTypes)
        {
            Collection = collection;
            // With no decider every descendant is shown; the filter never applies to the leading,
            // trailing or group items.
            ShowViewTypesDecider = showViewTypes ?? ShowViewTypes;
        }

        private bool ShowViewTypes(IQuestionnaireEntry entry)
        {
            return true;
        }

        public BatchObservableCollection<IQuestionnaireEntry> Collection { get; }

        public Func<IQuestionnaireEntry, bool> ShowViewTypesDecider { get; }

        public void Connect(IQuestionnaireEntry group, IEnumerable<IQuestionnaireEntry> preItems = null,
            IEnumerable<IQuestionnaireEntry> postItems = null)
        {
            Collection.SafeAccess(delegate
            {
                // Unsubscribes and clears only when a group was connected; connecting null
                // afterwards leaves the collection empty and unsubscribed.
                ClearRegistration();

                _group = group;
                _preItems = preItems ?? Enumerable.Empty<IQuestionnaireEntry>();
                _postItems = postItems ?? Enumerable.Empty<IQuestionnaireEntry>();

                if (_group != null)
                {
                    Collection.AddRange(GetContent());
                    _group.OnContentChanged += Group_OnContentChanged;
                }
            });
        }

        private IEnumerable<IQuestionnaireEntry> GetContent()
        {
            return _preItems.Concat(new[] { _group }.Concat(_group.Iterate().Where(ShowViewTypesDecider))).Concat(_postItems);
        }

        private void ClearRegistration()
        {
            if (_group != null)
            {
                _group.OnContentChanged -= Group_OnContentChanged;
                Collection.Clear();
                _group = null;
                _preItems = null;
                _postItems = null;
            }
        }

        public void Dispose()
        {
            Collection.SafeAccess(ClearRegistration);
        }

        private void Group_OnContentChanged(object sender, EventArgs e)
        {
            Collection.SafeAccess(delegate
            {
                var reality = GetContent().ToList();

                var i = Collection.Count;
                // Walk backwards so removals do not shift the indexes still to be visited.
                while (i-- > 0)
                {
                    var current = Collection[i];
                    if (!reality.Contains(current))
                        Collection.RemoveAt(i);
                }

                // Surviving items keep their relative order, so only missing ones need inserting;
                // the bound is re-read on each pass. Example: collection P,G,A,C against expected
                // P,G,A,B,C inserts B at 3, then C matches at 4, leaving i at 5.
                for (i = 0; i < Math.Min(Collection.Count, reality.Count); i++)
                {
                    var current = Collection[i];
                    var inReality = reality[i];
                    if (current != inReality)
                        Collection.Insert(i, inReality);
                }

                // Anything past the matched prefix is dropped and the remainder of the expected
                // list is appended in order.
                var j = Collection.Count;
                while (j-- > i)
                    Collection.RemoveAt(j);

                for (var k = i; k < reality.Count; k++)
                    Collection.Add(reality[k]);
            });
        }

        public int IndexOf(IQuestionnaireEntry question)
        {
            return Collection.IndexOf(question);
        }
    }
}
