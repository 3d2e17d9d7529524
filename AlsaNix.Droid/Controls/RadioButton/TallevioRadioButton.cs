/*
 * Radio button that can be unchecked by tapping it again, and that takes its tint from a color
 * state list resource. A private flag records whether the last click left the button on. The click
 * handler flips that flag and, when the button was already on, turns it off and clears the
 * enclosing RadioGroup. The checked-change handler resets the flag when something else unchecks
 * the button, such as another button in the same group, so the next tap checks it normally.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;

namespace AlsaNix.Droid.Controls.RadioButton
{
    [Register(@"TallevioRadioButton")]
    public class TallevioRadioButton : AppCompatRadioButton
    {
        private bool _checked = false;
        private bool _isSelfChanging = false;

        protected TallevioRadioButton(System.IntPtr javaReference, JniHandleOwnership transfer):
            base(javaReference, transfer)
        {
        }

        public TallevioRadioButton(Context context) : base(context)
        {
            ApplyColor();

            Click += TallevioRadioButton_Click;
            CheckedChange += TallevioRadioButton_CheckedChange;
        }

        public TallevioRadioButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            ApplyColor();

            Click += TallevioRadioButton_Click;
            CheckedChange += TallevioRadioButton_CheckedChange;
        }

        public TallevioRadioButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            ApplyColor();

            Click += TallevioRadioButton_Click;
            CheckedChange += TallevioRadioButton_CheckedChange;
        }

        private void TallevioRadioButton_Click(object sender, System.EventArgs e)
        {
            // On the first tap the flag goes from false to true and the button stays checked. On
            // the second tap it goes from true to false while Checked is still true, so the block
            // below turns the button off.
            _checked = !_checked;

            if (Checked && !_checked)
            {
                _isSelfChanging = true;
                Checked = false;
                _checked = false;
                (Parent as RadioGroup)?.ClearCheck();
                _isSelfChanging = false;
            }
        }

        private void TallevioRadioButton_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (!_isSelfChanging && !Checked)
            {
                _checked = false;
            }
        }

        private void ApplyColor()
        {
            SupportButtonTintList = ContextCompat.GetColorStateList(Context, Resource.Color.checkradio_color);
        }
    }
}
