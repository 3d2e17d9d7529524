/*
 * Checks that QuestionnaireView shows a flattened copy of a connected group: the extra entries
 * passed before it, the group, its filtered descendants in order, then the extra entries passed
 * after it. The test changes the group after connecting and expects the view to follow. It then
 * connects another group and expects the view to stop following the first.
 */
using Prinonor.Common.Collection;
using Prinonor.Questionnaire.Instance;
using Prinonor.Questionnaire.View;
using Xunit;

namespace Prinonor.Tests
{
	public class QuestionnaireViewTests
	{
		[Fact]
		public void ViewFollowsTheConnectedGroup()
		{
			var root = new QuestionnaireGroup(null);
			var a = new QuestionnaireEntry(root);
			var hidden = new QuestionnaireEntry(root);
			var b = new QuestionnaireEntry(root);
			root.AddRange(new[] { a, hidden, b });
			var pre = new QuestionnaireEntry(null);
			var post = new QuestionnaireEntry(null);
			// The filter hides one entry, so it never appears in the view.
			var view = new QuestionnaireView(new BatchObservableCollection<IQuestionnaireEntry>(), e => e != hidden);

			view.Connect(root, new[] { pre }, new[] { post });
			// A group precedes its own children, and the hidden entry is skipped.
			Assert.Equal(new IQuestionnaireEntry[] { pre, root, a, b, post }, view.Collection);

			var sub = new QuestionnaireGroup(root);
			var c = new QuestionnaireEntry(sub);
			sub.Add(c);
			root.Insert(1, sub);
			// A subgroup inserted later is expanded in place, with its child directly after it.
			Assert.Equal(new IQuestionnaireEntry[] { pre, root, a, sub, c, b, post }, view.Collection);
			root.RemoveAt(0);
			sub.Clear();
			// Removing a's slot and clearing the subgroup removes those rows but keeps the empty
			// subgroup itself.
			Assert.Equal(new IQuestionnaireEntry[] { pre, root, sub, b, post }, view.Collection);

			var other = new QuestionnaireGroup(null);
			// Connecting without extra entries shows only the new group; the later change to the
			// old root must not reach the view.
			view.Connect(other);
			root.Add(new QuestionnaireEntry(root));
			Assert.Equal(new IQuestionnaireEntry[] { other }, view.Collection);
		}
	}
}
