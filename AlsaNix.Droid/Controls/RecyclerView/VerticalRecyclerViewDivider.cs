using Android.Graphics;
using Android.Views;

namespace AlsaNix.Droid.Controls.RecyclerView
{
	/// <summary>
	/// Leaves a gap of the given height in pixels below each row.
	/// </summary>
	public class VerticalRecyclerViewDivider : AndroidX.RecyclerView.Widget.RecyclerView.ItemDecoration
	{
		private readonly int _verticalSpaceHeight;

		public VerticalRecyclerViewDivider(int verticalSpaceHeight)
		{
			_verticalSpaceHeight = verticalSpaceHeight;
		}

		public override void GetItemOffsets(Rect outRect, View view, AndroidX.RecyclerView.Widget.RecyclerView parent, AndroidX.RecyclerView.Widget.RecyclerView.State state)
		{
			outRect.Bottom = _verticalSpaceHeight;
		}
	}
}
