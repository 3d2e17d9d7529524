/*
 * EditText that reads left, right, top and bottom drawables and a tint color from its XML
 * attributes, tints each drawable found, and sets them as compound drawables. Only the
 * constructors that receive an attribute set run InitAttrs, so the context-only and JNI-handle
 * constructors leave the view without these drawables.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Graphics.Drawable;
using Resource = AlsaNix.Droid.Resource;
using TypedArray = Android.Content.Res.TypedArray;

namespace AlsaNix.Droid.Controls.EditText
{
    [Android.Runtime.Register("TallevioEditText")]
    public class TallevioEditText : AppCompatEditText
    {
        /// <summary>
        /// The runtime uses this constructor to wrap an existing Java instance, and it reads no
        /// attributes.
        /// </summary>
        protected TallevioEditText(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public TallevioEditText(Context context)
            : base(context)
        {
        }

        public TallevioEditText(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            InitAttrs(context, attrs);
        }

        public TallevioEditText(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            InitAttrs(context, attrs);
        }

        private void InitAttrs(Context context, IAttributeSet attrs)
        {
            // Without an attribute set there is nothing to read, and the view keeps the base
            // defaults.
            if (attrs != null)
            {
                // Only the attributes declared in the TallevioEditText styleable are read.
                TypedArray attributeArray = context.ObtainStyledAttributes(attrs, Resource.Styleable.TallevioEditText);

                Drawable leftDrawable;
                Drawable rightDrawable;
                Drawable topDrawable;
                Drawable bottomDrawable;

                // From Lollipop on, the typed array loads drawables directly. Earlier versions go
                // through GetCompatDrawable, which loads them by resource id through
                // AppCompatResources.
                if (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.Lollipop)
                {
                    leftDrawable = attributeArray.GetDrawable(Resource.Styleable.TallevioEditText_drawableLeft);
                    rightDrawable = attributeArray.GetDrawable(Resource.Styleable.TallevioEditText_drawableRight);
                    topDrawable = attributeArray.GetDrawable(Resource.Styleable.TallevioEditText_drawableTop);
                    bottomDrawable = attributeArray.GetDrawable(Resource.Styleable.TallevioEditText_drawableBottom);
                }
                else
                {
                    leftDrawable = GetCompatDrawable(context, attributeArray, Resource.Styleable.TallevioEditText_drawableLeft);
                    rightDrawable = GetCompatDrawable(context, attributeArray, Resource.Styleable.TallevioEditText_drawableRight);
                    topDrawable = GetCompatDrawable(context, attributeArray, Resource.Styleable.TallevioEditText_drawableTop);
                    bottomDrawable = GetCompatDrawable(context, attributeArray, Resource.Styleable.TallevioEditText_drawableBottom);
                }

                Color tintColor = attributeArray.GetColor(Resource.Styleable.TallevioEditText_drawableTint, 2131034265);

                // Tint all compound drawables with the same color.
                Tint(ref leftDrawable, tintColor);
                Tint(ref rightDrawable, tintColor);
                Tint(ref topDrawable, tintColor);
                Tint(ref bottomDrawable, tintColor);

                // Set the compound drawables.
                SetCompoundDrawablesWithIntrinsicBounds(leftDrawable, topDrawable, rightDrawable, bottomDrawable);
                // Recycle comes last because the typed array cannot be read after it is returned.
                attributeArray.Recycle();
            }
        }

        /// <summary>
        /// Mutate gives this view its own drawable state, so the tint does not spread to other
        /// users of the same resource, and the ref hands the mutated instance back. A null
        /// drawable, meaning the attribute was absent, is left null.
        /// </summary>
        private void Tint(ref Drawable drawable, Color tintColor)
        {
            if (drawable != null)
            {
                drawable = drawable.Mutate();
                DrawableCompat.SetTint(drawable, (int)tintColor);
            }
        }

        /// <summary>
        /// GetResourceId returns the -1 default when the attribute is missing. That maps to null,
        /// which Tint skips and which leaves that side without a drawable.
        /// </summary>
        private static Drawable GetCompatDrawable(Context context, TypedArray attributeArray, int drawableId)
        {
            int drawableResourceId = attributeArray.GetResourceId(drawableId, -1);

            if (drawableResourceId == -1)
            {
                return null;
            }

            return AndroidX.AppCompat.Content.Res.AppCompatResources.GetDrawable(context, drawableResourceId);
        }
    }
}
