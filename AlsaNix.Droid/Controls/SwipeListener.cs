/*
 * Touch listener that turns horizontal flings on a view into left or right swipe callbacks.
 * OnTouch passes every event to a GestureDetector driven by the nested GestureListener, which
 * receives the two actions at construction. Reassigning the public action fields afterwards does
 * not change what the detector calls.
 */
using System;
using Android.Runtime;
using Android.Views;

namespace AlsaNix.Droid.Controls
{
    internal class SwipeListener : Java.Lang.Object, View.IOnTouchListener
    {
        public Action OnSwipeLeft;
        public Action OnSwipeRight;

        readonly GestureDetector gestureDetector;

        public SwipeListener(Android.Content.Context context, Action left, Action right)
        {
            OnSwipeLeft = left;
            OnSwipeRight = right;
            gestureDetector = new GestureDetector(context, new GestureListener(OnSwipeLeft, OnSwipeRight));
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            return gestureDetector.OnTouchEvent(e);
        }

        /// <inheritdoc />
        public class GestureListener : GestureDetector.SimpleOnGestureListener
        {
            private readonly int SWIPE_DISTANCE_THRESHOLD = 150;
            private readonly int SWIPE_VELOCITY_THRESHOLD = 100;

            public GestureListener(Action leftSwipeAction, Action rightSwipeAction)
            {
                LeftSwipeAction = leftSwipeAction;
                RightSwipeAction = rightSwipeAction;
            }

            public Action LeftSwipeAction { get; }

            public Action RightSwipeAction { get; }

            public override bool OnDown(MotionEvent e)
            {
                // Returning true on the down event lets the detector go on to see the rest of the
                // gesture and report the fling. With false, the later events of the gesture would
                // not arrive.
                return true;
            }

            public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
            {
                if (e1 == null || e2 == null)
                {
                    return false;
                }

                var dX = e2.GetX() - e1.GetX();
                var dY = e2.GetY() - e1.GetY();

                // A fling counts only if it is more horizontal than vertical, travels more than
                // 150 pixels and moves faster than 100 pixels per second horizontally. For
                // example, a 200-pixel drag with 40 pixels of vertical drift at 500 px/s
                // qualifies.
                if (!(Math.Abs(dX) > Math.Abs(dY) && Math.Abs(dX) > SWIPE_DISTANCE_THRESHOLD &&
                      Math.Abs(velocityX) > SWIPE_VELOCITY_THRESHOLD))
                {
                    return false;
                }

                if (dX > 0)
                {
                    RightSwipeAction?.Invoke();
                }
                else
                {
                    LeftSwipeAction?.Invoke();
                }

                return true;
            }
        }
    }
}
