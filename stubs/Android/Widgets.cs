// Stand-in for the Android host (there is no Android here): the widgets of Android.Widget, AndroidX
// AppCompat and Material that the app uses, as property bags with their events and the compat helpers.
// Attributes of a layout element (text, hint, checked, max ...) are taken when inflated.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Text
{
	public class TextChangedEventArgs : EventArgs
	{
	}
}

namespace Android.Widget
{
	public enum Orientation
	{
		Horizontal = 0,
		Vertical = 1
	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context)
		{
		}

		public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context)
		{
		}

		public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}

	public class TextView : View
	{
		private string _text = "";

		public TextView(Context context) : base(context)
		{
		}

		public TextView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
		{
		}

		public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			_text = Res.ResolveText(AndroidAttribute("text")) ?? "";
			Hint = Res.ResolveText(AndroidAttribute("hint"));
		}

		protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		/// <summary>
		/// Never null; a change raises <see cref="TextChanged"/>.
		/// </summary>
		public virtual string Text
		{
			get => _text;
			set
			{
				value ??= "";
				// Setting the same text again raises no TextChanged in this stub, whereas
				// Android's setText notifies text watchers on every call.
				if (value == _text)
					return;
				_text = value;
				TextChanged?.Invoke(this, new TextChangedEventArgs());
			}
		}

		public virtual string Hint { get; set; }

		public event EventHandler<TextChangedEventArgs> TextChanged;

		/// <summary>
		/// Nothing is drawn.
		/// </summary>
		public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom)
		{
		}
	}

	public class EditText : TextView
	{
		public EditText(Context context) : base(context)
		{
		}

		public EditText(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}

		protected EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}
	}

	public class Button : TextView
	{
		public Button(Context context) : base(context)
		{
		}

		public Button(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}

		protected Button(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}
	}

	public abstract class CompoundButton : Button
	{
		private bool _checked;

		protected CompoundButton(Context context) : base(context)
		{
		}

		protected CompoundButton(Context context, IAttributeSet attrs) : this(context, attrs, 0)
		{
		}

		protected CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) =>
			_checked = AndroidAttribute("checked") == "true";

		protected CompoundButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		/// <summary>
		/// A change raises <see cref="CheckedChange"/>.
		/// </summary>
		public virtual bool Checked
		{
			get => _checked;
			set
			{
				if (_checked == value)
					return;
				_checked = value;
				CheckedChange?.Invoke(this, new CheckedChangeEventArgs());
				OnCheckedChanged();
			}
		}

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		public virtual void Toggle() => Checked = !Checked;

		/// <summary>
		/// A tap toggles first, then calls the click handlers.
		/// </summary>
		public override bool PerformClick()
		{
			Toggle();
			return base.PerformClick();
		}

		internal virtual void OnCheckedChanged()
		{
		}

		public class CheckedChangeEventArgs : EventArgs
		{
		}
	}

	public class CheckBox : CompoundButton
	{
		public CheckBox(Context context) : base(context)
		{
		}

		public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public CheckBox(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}
	}

	public class RadioButton : CompoundButton
	{
		public RadioButton(Context context) : base(context)
		{
		}

		public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public RadioButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}

		protected RadioButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		/// <summary>
		/// A tap checks a radio button but never unchecks it.
		/// </summary>
		public override void Toggle()
		{
			if (!Checked)
				base.Toggle();
		}

		internal override void OnCheckedChanged() => (Parent as RadioGroup)?.OnChildCheckedChanged(this);
	}

	/// <summary>
	/// Keeps at most one of its radio buttons checked.
	/// </summary>
	public class RadioGroup : LinearLayout
	{
		private RadioButton _checked;
		private bool _unchecking;

		public RadioGroup(Context context) : base(context)
		{
		}

		public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public int CheckedRadioButtonId => _checked?.Id ?? NoId;

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		public void Check(int id)
		{
			var button = Enumerable.Range(0, ChildCount).Select(GetChildAt).OfType<RadioButton>().FirstOrDefault(b => b.Id == id);
			// An id that no direct child has clears the check in this stub. Android's
			// RadioGroup.check unchecks the current button and still reports the given id as
			// checked, and it finds the button with findViewById, which searches all descendants
			// rather than only direct children.
			if (button == null)
				ClearCheck();
			else
				button.Checked = true;
		}

		public void ClearCheck()
		{
			if (_checked != null)
				_checked.Checked = false;
		}

		public override void AddView(View child, int index)
		{
			base.AddView(child, index);
			if (child is RadioButton button && button.Checked)
				OnChildCheckedChanged(button);
		}

		internal void OnChildCheckedChanged(RadioButton button)
		{
			if (_unchecking)
				return;
			if (button.Checked)
			{
				var previous = _checked;
				_checked = button;
				if (previous != null && previous != button)
				{
					_unchecking = true;
					previous.Checked = false;
					_unchecking = false;
				}
			}
			else if (_checked == button)
				_checked = null;
			else
				return;
			CheckedChange?.Invoke(this, new CheckedChangeEventArgs(CheckedRadioButtonId));
		}

		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(int checkedId) => CheckedId = checkedId;

			public int CheckedId { get; }
		}
	}

	public class ProgressBar : View
	{
		private int _progress;

		public ProgressBar(Context context) : base(context)
		{
		}

		public ProgressBar(Context context, IAttributeSet attrs) : this(context, attrs, 0)
		{
		}

		public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
		{
		}

		public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
		{
			Max = int.TryParse(AndroidAttribute("max"), out var max) ? max : 100;
			Progress = int.TryParse(AndroidAttribute("progress"), out var progress) ? progress : 0;
			Indeterminate = AndroidAttribute("indeterminate") == "true";
		}

		protected ProgressBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		/// <summary>
		/// Lowering Max in this stub leaves a larger Progress as it is, whereas Android's setMax
		/// also pulls the progress down to the new maximum.
		/// </summary>
		public virtual int Max { get; set; } = 100;

		/// <summary>
		/// Kept between 0 and <see cref="Max"/>.
		/// </summary>
		public virtual int Progress
		{
			get => _progress;
			set => _progress = Math.Max(0, Math.Min(Max, value));
		}

		public bool Indeterminate { get; set; }

		public Drawable IndeterminateDrawable { get; set; }
	}

	public class TimePicker : FrameLayout
	{
		private IOnTimeChangedListener _listener;
		private int _hour;
		private int _minute;

		public TimePicker(Context context) : base(context)
		{
		}

		public int Hour
		{
			get => _hour;
			set => SetTime(value, _minute);
		}

		public int Minute
		{
			get => _minute;
			set => SetTime(_hour, value);
		}

		/// <summary>
		/// Turns both wheels at once; a change is reported once to the listener.
		/// </summary>
		public void SetTime(int hour, int minute)
		{
			if (hour == _hour && minute == _minute)
				return;
			_hour = hour;
			_minute = minute;
			_listener?.OnTimeChanged(this, hour, minute);
		}

		public void SetOnTimeChangedListener(IOnTimeChangedListener listener) => _listener = listener;

		public interface IOnTimeChangedListener
		{
			void OnTimeChanged(TimePicker view, int hourOfDay, int minute);
		}
	}

	/// <summary>
	/// Months count from 0, as on Android; the date stays within 1900 and <see cref="MaxDate"/>
	/// (milliseconds since 1970).
	/// </summary>
	public class DatePicker : FrameLayout
	{
		private readonly long _minDate = new DateTimeOffset(new DateTime(1900, 1, 1)).ToUnixTimeMilliseconds();
		private long _maxDate = new DateTimeOffset(new DateTime(2100, 12, 31)).ToUnixTimeMilliseconds();

		public DatePicker(Context context) : base(context)
		{
			var today = System.DateTime.Today;
			UpdateDate(today.Year, today.Month - 1, today.Day);
		}

		public int Year { get; private set; }
		public int Month { get; private set; }
		public int DayOfMonth { get; private set; }

		public DateTime DateTime => new DateTime(Year, Month + 1, DayOfMonth);

		public long MaxDate
		{
			get => _maxDate;
			set
			{
				_maxDate = value;
				UpdateDate(Year, Month, DayOfMonth);
			}
		}

		public void UpdateDate(int year, int month, int dayOfMonth)
		{
			var date = new DateTime(year, month + 1, dayOfMonth);
			var min = DateTimeOffset.FromUnixTimeMilliseconds(_minDate).LocalDateTime.Date;
			var max = DateTimeOffset.FromUnixTimeMilliseconds(_maxDate).LocalDateTime.Date;
			date = date < min ? min : date > max ? max : date;
			Year = date.Year;
			Month = date.Month - 1;
			DayOfMonth = date.Day;
		}
	}

	/// <summary>
	/// Empty in this stub, whereas Android's ArrayAdapter holds a list of items and builds a view
	/// for each of them.
	/// </summary>
	public class ArrayAdapter : Java.Lang.Object
	{
	}
}

namespace AndroidX.AppCompat.Widget
{
	using Android.Widget;

	public class Toolbar : ViewGroup
	{
		private readonly MenuBuilder _menu = new MenuBuilder();
		private IOnMenuItemClickListener _menuItemClickListener;

		public Toolbar(Context context) : base(context)
		{
		}

		public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public Toolbar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}

		public string Title { get; set; }

		public Drawable NavigationIcon { get; set; }

		public IMenu Menu => _menu;

		public event EventHandler<NavigationClickEventArgs> NavigationClick;

		public void SetNavigationIcon(int resId) => NavigationIcon = resId == 0 ? null : Res.GetDrawable(resId);

		/// <summary>
		/// Adds the items of a menu file to <see cref="Menu"/>.
		/// </summary>
		public void InflateMenu(int resId) => new MenuInflater(Context).Inflate(resId, _menu);

		public void SetOnMenuItemClickListener(IOnMenuItemClickListener listener) => _menuItemClickListener = listener;

		/// <summary>
		/// A tap on the navigation icon, when there is one.
		/// </summary>
		public bool PerformNavigationClick()
		{
			if (NavigationIcon == null)
				return false;
			NavigationClick?.Invoke(this, new NavigationClickEventArgs());
			return true;
		}

		/// <summary>
		/// A tap on a visible menu item: handed to the menu item click listener.
		/// </summary>
		public bool PerformMenuItemClick(int itemId)
		{
			var item = _menu.FindItem(itemId);
			return item != null && item.IsVisible && (_menuItemClickListener?.OnMenuItemClick(item) ?? false);
		}

		public interface IOnMenuItemClickListener
		{
			bool OnMenuItemClick(IMenuItem item);
		}

		public class NavigationClickEventArgs : EventArgs
		{
		}
	}

	public class AppCompatEditText : EditText
	{
		public AppCompatEditText(Context context) : base(context)
		{
		}

		public AppCompatEditText(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public AppCompatEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}

		protected AppCompatEditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public ColorStateList SupportBackgroundTintList { get; set; }
	}

	public class AppCompatRadioButton : RadioButton
	{
		public AppCompatRadioButton(Context context) : base(context)
		{
		}

		public AppCompatRadioButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public AppCompatRadioButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}

		protected AppCompatRadioButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public ColorStateList SupportButtonTintList { get; set; }
	}

	public class AppCompatCheckBox : CheckBox
	{
		public AppCompatCheckBox(Context context) : base(context)
		{
		}

		public AppCompatCheckBox(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public AppCompatCheckBox(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}
	}
}

namespace Google.Android.Material.TextField
{
	using global::Android.Widget;
	using AndroidX.AppCompat.Widget;

	/// <summary>
	/// Shows the hint, the error and the length counter of the edit text inside it.
	/// </summary>
	public class TextInputLayout : LinearLayout
	{
		public TextInputLayout(Context context) : base(context)
		{
		}

		public TextInputLayout(Context context, IAttributeSet attrs) : base(context, attrs) => Hint = Res.ResolveText(AndroidAttribute("hint"));

		public string Hint { get; set; }
		public string Error { get; set; }
		public bool CounterEnabled { get; set; }
		public int CounterMaxLength { get; set; }

		public EditText EditText => Enumerable.Range(0, ChildCount).Select(GetChildAt).OfType<EditText>().FirstOrDefault();
	}

	public class TextInputEditText : AppCompatEditText
	{
		public TextInputEditText(Context context) : base(context)
		{
		}

		public TextInputEditText(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public TextInputEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}

		protected TextInputEditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}
	}
}

namespace AndroidX.Core.Content
{
	public static class ContextCompat
	{
		public static Drawable GetDrawable(Context context, int id) => context.Resources.GetDrawable(id);

		public static int GetColor(Context context, int id) => context.Resources.GetColor(id);

		public static ColorStateList GetColorStateList(Context context, int id) => context.Resources.GetColorStateList(id);
	}
}

namespace AndroidX.Core.Graphics.Drawable
{
	public static class DrawableCompat
	{
		public static global::Android.Graphics.Drawables.Drawable Wrap(global::Android.Graphics.Drawables.Drawable drawable) => drawable;

		public static void SetTint(global::Android.Graphics.Drawables.Drawable drawable, int tint) => drawable.SetTint(tint);
	}
}

namespace AndroidX.AppCompat.Content.Res
{
	public static class AppCompatResources
	{
		public static Drawable GetDrawable(Context context, int resId) => context.Resources.GetDrawable(resId);
	}
}
