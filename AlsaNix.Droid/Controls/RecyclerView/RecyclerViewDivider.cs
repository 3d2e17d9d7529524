/*
 * Item decoration that draws a divider drawable under each visible row, inset on the right by the
 * normal padding. OnDraw walks the children currently laid out and places the divider just below
 * each one's bottom margin. It asks DoShowDivider whether that row's adapter position should get a
 * visible line, which leaves it off the row at the end of the list. If the drawable resource
 * cannot be loaded, drawing falls back to the base decoration.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;

namespace AlsaNix.Droid.Controls.RecyclerView
{
    public class RecyclerViewDivider : DividerItemDecoration
    {
        protected readonly Drawable _divider;

        protected readonly int _paddingNormal;

        public RecyclerViewDivider(Context context, int orientation) : base(context, orientation)
        {
            _divider = ContextCompat.GetDrawable(context, Resource.Drawable.divider);
            _paddingNormal = context.Resources.GetDimensionPixelSize(Resource.Dimension.padding_normal);
        }

        public override void OnDraw(Canvas c, AndroidX.RecyclerView.Widget.RecyclerView parent, AndroidX.RecyclerView.Widget.RecyclerView.State state)
        {
            if (_divider == null)
            {
                base.OnDraw(c, parent, state);
                return;
            }

            var adapter = parent.GetAdapter();
            var top = 0;
            var bottom = 0;
            var left = parent.PaddingLeft;
            var right = parent.Width - _paddingNormal;
            for (int i = 0, count = parent.ChildCount; i < count; i++)
            {
                View child = parent.GetChildAt(i);
                AndroidX.RecyclerView.Widget.RecyclerView.LayoutParams parameter = (AndroidX.RecyclerView.Widget.RecyclerView.LayoutParams)child.LayoutParameters;

                int translationY = (int)child.TranslationY;

                var rowLeft = left;
                if (!DoShowDivider(adapter, parameter, parent))
                {
                    // Sets this row's left to right, giving a zero-width divider.
                    rowLeft = right;
                }

                // The child's vertical translation is added so the divider stays attached to rows
                // that are moving during item animations.
                top = child.Bottom + parameter.BottomMargin + translationY;
                bottom = top + _divider.IntrinsicHeight;
                _divider.SetBounds(rowLeft, top, right, bottom);
                _divider.Draw(c);
            }
        }

        private static bool DoShowDivider(AndroidX.RecyclerView.Widget.RecyclerView.Adapter adapter, AndroidX.RecyclerView.Widget.RecyclerView.LayoutParams parameter,
            AndroidX.RecyclerView.Widget.RecyclerView parent)
        {
            // In a normal layout the last adapter position gets no line. With a reversed
            // LinearLayoutManager, position 0 sits at the visual end, so it is the one left out.
            // For five items, positions 0 to 3 show a line normally, and positions 1 to 4 show one
            // when reversed.
            if (!((parent.GetLayoutManager() as LinearLayoutManager)?.ReverseLayout ?? false))
            {
                return parameter.ViewAdapterPosition < adapter.ItemCount - 1;
            }

            return parameter.ViewAdapterPosition > 0 && parameter.ViewAdapterPosition < adapter.ItemCount;
        }
    }
}
