using System.Collections.Generic;
using Prinonor.Common.Collection;

namespace Prinonor.Common.MvvmCross.Collections
{
	/// <summary>
	/// Batch collection for bound lists: a list is swapped as a whole with one reset notification.
	/// </summary>
	public class MvxBatchObservableCollection<T> : BatchObservableCollection<T>
	{
		/// <summary>
		/// Replaces the whole content with the items, raising a single reset.
		/// </summary>
		public void ReplaceWith(IEnumerable<T> items) => SafeAccess(() =>
		{
			Clear();
			AddRange(items);
		});
	}
}
