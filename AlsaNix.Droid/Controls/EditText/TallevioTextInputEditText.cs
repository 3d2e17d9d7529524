/*
 * TextInputEditText whose public constructors each set the support background tint list from a
 * project resource.
 */
using System;
using Android.Content;
using Android.Util;
using AndroidX.Core.Content;
using Google.Android.Material.TextField;
using Resource = AlsaNix.Droid.Resource;

namespace AlsaNix.Droid.Controls.EditText
{
    [Android.Runtime.Register("TallevioTextInputEditText")]
    public class TallevioTextInputEditText : TextInputEditText
    {
        /// <summary>
        /// This JNI-handle constructor wraps an existing Java instance and applies no tint.
        /// </summary>
        protected TallevioTextInputEditText(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public TallevioTextInputEditText(Context context)
            : base(context)
        {
            ApplyColor();
        }

        public TallevioTextInputEditText(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            ApplyColor();
        }

        public TallevioTextInputEditText(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            ApplyColor();
        }

        private void ApplyColor()
        {
            // This runs after the base constructor has read the XML attributes, so this tint
            // replaces any background tint set there.
            SupportBackgroundTintList = ContextCompat.GetColorStateList(this.Context, Resource.Drawable.text_field_material);
        }
    }
}
