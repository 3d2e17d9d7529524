using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Prinonor.Common.Collection
{
	/// <summary>
	/// Observable collection that can be changed in batches: inside <see cref="SafeAccess"/> the
	/// single change notifications are held back and one reset is raised at the end.
	/// </summary>
	public class BatchObservableCollection<T> : ObservableCollection<T>
	{
		private readonly object _lock = new object();
		private int _batchDepth;
		private bool _changedInBatch;

		/// <summary>
		/// Runs the action as one batch while holding this collection's lock. Nested calls join the
		/// outer batch.
		/// </summary>
		public void SafeAccess(Action action)
		{
			lock (_lock)
			{
				_batchDepth++;
				try
				{
					action();
				}
				finally
				{
					if (--_batchDepth == 0 && _changedInBatch)
					{
						_changedInBatch = false;
						OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
						OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
						OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
					}
				}
			}
		}

		/// <summary>
		/// Adds all items as one batch.
		/// </summary>
		public void AddRange(IEnumerable<T> items) => SafeAccess(() =>
		{
			foreach (var item in items)
				Add(item);
		});

		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			if (_batchDepth > 0)
				_changedInBatch = true;
			else
				base.OnCollectionChanged(e);
		}

		protected override void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			if (_batchDepth == 0)
				base.OnPropertyChanged(e);
		}
	}
}
