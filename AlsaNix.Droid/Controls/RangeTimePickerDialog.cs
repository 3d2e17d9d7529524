/*
 * Time picker dialog that refuses times after a set upper bound by resetting the picker to the
 * last accepted time. The constructor reaches the dialog's private picker field through Java
 * reflection and registers the dialog itself as that picker's time-changed listener. If the lookup
 * fails, the exceptions are swallowed and no bound is enforced. SetMax may be called at any point
 * after construction.
 */
using System;
using Android.Content;
using Android.Widget;
using Java.Lang.Reflect;

namespace AlsaNix.Droid.Controls
{
    public class RangeTimePickerDialog : Android.App.TimePickerDialog
    {
        private int _currentHour;
        private int _currentMinute;
        /// <summary>
        /// Both bounds start at 25, above any hour the picker reports, so every time passes until
        /// SetMax is called.
        /// </summary>
        private int _maxHour = 25;
        private int _maxMinute = 25;

        public RangeTimePickerDialog(Context context, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView) :
            base(context, callBack, hourOfDay, minute, is24HourView)
        {
            _currentHour = hourOfDay;
            _currentMinute = minute;

            try
            {
                // Class is the runtime Java class of this dialog, so its superclass is the
                // platform dialog that declares the field.
                var mTimePickerField = Class.Superclass.GetDeclaredField("mTimePicker");

                mTimePickerField.Accessible = true;

                var mTimePicker = (TimePicker)mTimePickerField.Get(this);

                mTimePicker.SetOnTimeChangedListener(this);
            }
#pragma warning disable CS0168 // Variable wird deklariert, aber nie verwendet
            catch (Java.Lang.NoSuchFieldException e) // Ignore as this is only a hack to have a max range!
#pragma warning restore CS0168 // Variable wird deklariert, aber nie verwendet
            {
            }
#pragma warning disable CS0168 // Variable wird deklariert, aber nie verwendet
            catch (Java.Lang.IllegalArgumentException e) // Ignore as this is only a hack to have a max range!
#pragma warning restore CS0168 // Variable wird deklariert, aber nie verwendet
            {
            }
#pragma warning disable CS0168 // Variable wird deklariert, aber nie verwendet
            catch (Java.Lang.IllegalAccessException e) // Ignore as this is only a hack to have a max range!
#pragma warning restore CS0168 // Variable wird deklariert, aber nie verwendet
            {
            }
        }

        public void SetMax(int hour, int minute)
        {
            _maxHour = hour;
            _maxMinute = minute;
        }

        public override void OnTimeChanged(TimePicker view, int hourOfDay, int minute)
        {
            // With a bound of 17:30, the times 17:20 and 16:59 are kept. The times 17:45 and 18:00
            // are rejected, and the picker is reset to the previously accepted time.
            if (hourOfDay <= _maxHour && (hourOfDay != _maxHour || minute <= _maxMinute))
            {
                _currentHour = hourOfDay;
                _currentMinute = minute;
            }

            UpdateTime(_currentHour, _currentMinute);

            // The title shows hours without padding and minutes with two digits, for example 9:05.
            SetTitle($@"{_currentHour}:{_currentMinute:00}");
        }
    }
}
