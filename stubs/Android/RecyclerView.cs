// Stand-in for the Android host (there is no Android here): AndroidX's RecyclerView. Nothing is measured:
// the rows of one screen (RowsOnScreen from FirstVisiblePosition) are made by the adapter and kept as
// children, rebound on every change the adapter reports. Decorations are not drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
	public class RecyclerView : ViewGroup
	{
		private readonly List<ViewHolder> _holders = new List<ViewHolder>();
		private Adapter _adapter;
		private LayoutManager _layoutManager;

		public RecyclerView(Context context) : base(context)
		{
		}

		public RecyclerView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
		{
		}

		/// <summary>
		/// A layout manager named in the layout file (app:layoutManager) is made here.
		/// </summary>
		public RecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			var manager = attrs?.GetAttributeValue(XmlAttributeSet.AppNamespace, "layoutManager");
			// Only a name whose last part is LinearLayoutManager is accepted and any other throws
			// InflateException here; AndroidX makes whatever LayoutManager class is named, such as
			// GridLayoutManager, by reflection.
			if (manager != null)
				_layoutManager = manager.Split('.').Last() == nameof(LinearLayoutManager) ? new LinearLayoutManager(context) : throw new InflateException("Unknown layout manager " + manager);
		}

		/// <summary>
		/// How many rows one screen shows.
		/// </summary>
		public static int RowsOnScreen { get; set; } = 50;

		public int FirstVisiblePosition { get; private set; }

		public virtual Adapter GetAdapter() => _adapter;

		public virtual void SetAdapter(Adapter adapter)
		{
			if (_adapter != null)
				_adapter.Owner = null;
			_adapter = adapter;
			if (adapter != null)
				adapter.Owner = this;
			foreach (var holder in _holders.ToList())
				Recycle(holder);
			Relayout();
		}

		public LayoutManager GetLayoutManager() => _layoutManager;

		public void AddItemDecoration(ItemDecoration decor)
		{
		}

		/// <summary>
		/// Brings the row at the position onto the screen.
		/// </summary>
		public virtual void ScrollToPosition(int position)
		{
			if (position < FirstVisiblePosition || position >= FirstVisiblePosition + RowsOnScreen)
				FirstVisiblePosition = Math.Max(0, position - RowsOnScreen + 1);
			Relayout();
		}

		/// <summary>
		/// Jumps straight to the row, as ScrollToPosition does; AndroidX animates the scroll.
		/// </summary>
		public virtual void SmoothScrollToPosition(int position) => ScrollToPosition(position);

		public ViewHolder FindViewHolderForAdapterPosition(int position) => _holders.FirstOrDefault(h => h.AdapterPosition == position);

		public ViewHolder GetChildViewHolder(View child) => _holders.FirstOrDefault(h => h.ItemView == child);

		/// <summary>
		/// Makes or rebinds the rows on the screen, on the main thread.
		/// </summary>
		internal void Relayout()
		{
			if (!Looper.MainLooper.IsCurrentThread)
			{
				Looper.MainLooper.Post(Relayout);
				return;
			}
			// Rows are made and bound even when no layout manager is set; AndroidX lays out no
			// children and does not scroll without one.
			var count = _adapter?.ItemCount ?? 0;
			FirstVisiblePosition = Math.Max(0, Math.Min(FirstVisiblePosition, count - RowsOnScreen));
			var rows = Math.Min(RowsOnScreen, count - FirstVisiblePosition);
			for (var row = 0; row < rows; row++)
			{
				var position = FirstVisiblePosition + row;
				var viewType = _adapter.GetItemViewType(position);
				var holder = row < _holders.Count ? _holders[row] : null;
				if (holder == null || holder.ItemViewType != viewType)
				{
					if (holder != null)
						Recycle(holder);
					holder = _adapter.OnCreateViewHolder(this, viewType);
					holder.ItemViewType = viewType;
					_holders.Insert(row, holder);
					AddView(holder.ItemView, row);
				}
				holder.AdapterPosition = position;
				holder.ItemView.LayoutParameters = new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent) { ViewAdapterPosition = position };
				_adapter.OnBindViewHolder(holder, position);
			}
			foreach (var holder in _holders.Skip(rows).ToList())
				Recycle(holder);
		}

		private void Recycle(ViewHolder holder)
		{
			_holders.Remove(holder);
			RemoveView(holder.ItemView);
			holder.AdapterPosition = NoPosition;
			_adapter?.OnViewRecycled(holder);
		}

		public const int NoPosition = -1;

		public abstract class Adapter : Java.Lang.Object
		{
			internal RecyclerView Owner { get; set; }

			public abstract int ItemCount { get; }

			public virtual int GetItemViewType(int position) => 0;

			public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

			public abstract void OnBindViewHolder(ViewHolder holder, int position);

			public virtual void OnViewRecycled(ViewHolder holder)
			{
			}

			/// <summary>
			/// On the main thread this rebinds the rows at once; AndroidX only requests a layout,
			/// which runs on a later frame.
			/// </summary>
			public void NotifyDataSetChanged() => Owner?.Relayout();
		}

		public abstract class ViewHolder : Java.Lang.Object
		{
			protected ViewHolder(View itemView) => ItemView = itemView;

			public View ItemView { get; set; }
			public int AdapterPosition { get; internal set; } = NoPosition;
			public int ItemViewType { get; internal set; }
		}

		public abstract class LayoutManager : Java.Lang.Object
		{
		}

		public abstract class ItemDecoration : Java.Lang.Object
		{
			public virtual void GetItemOffsets(Rect outRect, View view, RecyclerView parent, State state)
			{
			}

			public virtual void OnDraw(Canvas c, RecyclerView parent, State state)
			{
			}
		}

		public class State : Java.Lang.Object
		{
		}

		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height)
			{
			}

			public int ViewAdapterPosition { get; internal set; } = NoPosition;
		}
	}

	public class LinearLayoutManager : RecyclerView.LayoutManager
	{
		public LinearLayoutManager(Context context)
		{
		}

		/// <summary>
		/// Kept only: rows stay in adapter order among the children.
		/// </summary>
		public bool ReverseLayout { get; set; }
	}

	public class DividerItemDecoration : RecyclerView.ItemDecoration
	{
		public DividerItemDecoration(Context context, int orientation)
		{
		}
	}
}
