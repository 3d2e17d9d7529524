/*
 * Indeterminate progress bar that, on devices older than Lollipop, wraps its spinner drawable and
 * tints it with the app's primary color. Each public constructor runs the tint step after the base
 * view is built. The handle-based constructor skips it, so a view rebuilt from an existing Java
 * object keeps whatever drawable it already has.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Graphics.Drawable;

namespace AlsaNix.Droid.Controls.ProgressBar
{
    [Register(@"TallevioIndeterminateProgress")]
    public class TallevioIndeterminateProgress : Android.Widget.ProgressBar
    {
        public TallevioIndeterminateProgress(Context context) : base(context)
        {
            InitColor();
        }

        public TallevioIndeterminateProgress(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            InitColor();
        }

        public TallevioIndeterminateProgress(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            InitColor();
        }

        public TallevioIndeterminateProgress(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            InitColor();
        }

        protected TallevioIndeterminateProgress(System.IntPtr javaReference, JniHandleOwnership transfer):
            base(javaReference, transfer)
        {
        }

        private void InitColor()
        {
            // On Lollipop and later nothing is changed here, so the spinner keeps the color the
            // theme gives it.
            if (Build.VERSION.SdkInt < BuildVersionCodes.Lollipop)
            {
                var drawable = DrawableCompat.Wrap(IndeterminateDrawable);
                
                DrawableCompat.SetTint(drawable, ContextCompat.GetColor(Context, Resource.Color.primaryColor));

                // The wrapped drawable is assigned back because the bar keeps drawing its old
                // drawable until it is told to use the tinted wrapper.
                IndeterminateDrawable = drawable;
            }
        }
    }
}
