// Stand-in for the Android host (there is no Android here): Android.App. The application, activities
// with their lifecycle, the activity stack the system keeps (ActivityHost: boot, start, finish, back)
// and dialogs, with a registry of the dialogs on screen that a driver can read and tap.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public string Name { get; set; }
		public bool MainLauncher { get; set; }
		public bool NoHistory { get; set; }
		public bool AlwaysRetainTaskState { get; set; }
		public ScreenOrientation ScreenOrientation { get; set; }
		public ConfigChanges ConfigurationChanges { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ApplicationAttribute : Attribute
	{
	}

	public class Application : Context
	{
		private static readonly object Gate = new object();
		private static Application _current;

		public Application()
		{
		}

		protected Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		/// <summary>
		/// The running app; a plain one until the host boots the app's own.
		/// </summary>
		public static Context Context
		{
			get
			{
				lock (Gate)
					return _current ??= new Application();
			}
		}

		public virtual void OnCreate()
		{
		}

		internal static void SetCurrent(Application application)
		{
			lock (Gate)
				_current = application;
		}
	}

	/// <summary>
	/// An activity: the host makes it from an intent and takes it through its lifecycle (created,
	/// started, resumed, paused, stopped, destroyed); its content view lives in its window.
	/// </summary>
	public class Activity : Context
	{
		internal const int Created = 1;
		internal const int Started = 2;
		internal const int Resumed = 3;
		private Window _window;

		public Intent Intent { get; set; }

		public Application Application => Application.Context as Application;

		public Window Window => _window ??= new Window(this);

		public View CurrentFocus => Window.CurrentFocus;

		public string Title { get; set; }

		public bool IsFinishing { get; private set; }

		public LayoutInflater LayoutInflater => LayoutInflater.From(this);

		internal int State { get; private set; }

		internal bool NoHistory => GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true || (Intent?.Flags.HasFlag(ActivityFlags.NoHistory) ?? false);

		public virtual void SetContentView(int layoutResID) => SetContentView(LayoutInflater.Inflate(layoutResID, null));

		public virtual void SetContentView(View view)
		{
			Window.Content.RemoveAllViews();
			Window.Content.AddView(view);
		}

		public T FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById<T>(id);

		public View FindViewById(int id) => Window.DecorView.FindViewById(id);

		public void RunOnUiThread(Action action)
		{
			if (Looper.MainLooper.IsCurrentThread)
				action();
			else
				Looper.MainLooper.Post(action);
		}

		/// <summary>
		/// The host takes the activity down once the current work is done.
		/// </summary>
		public virtual void Finish()
		{
			if (IsFinishing)
				return;
			IsFinishing = true;
			Looper.MainLooper.Post(ActivityHost.Settle);
		}

		public virtual void OnBackPressed() => Finish();

		protected virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		protected virtual void OnStart()
		{
		}

		protected virtual void OnResume()
		{
		}

		protected virtual void OnStop()
		{
		}

		protected virtual void OnDestroy()
		{
		}

		/// <summary>
		/// Moves the activity's fragments along (1 created, 2 view created, 3 started, 4 resumed, 0 gone).
		/// </summary>
		internal virtual void DispatchFragments(int state)
		{
		}

		internal void PerformCreate(Intent intent)
		{
			Intent = intent;
			Title = Resources.ResolveText(GetType().GetCustomAttribute<ActivityAttribute>()?.Label);
			OnCreate(null);
			State = Created;
			DispatchFragments(1);
		}

		internal void PerformStart()
		{
			DispatchFragments(2);
			OnStart();
			State = Started;
			DispatchFragments(3);
		}

		internal void PerformResume()
		{
			OnResume();
			State = Resumed;
			DispatchFragments(4);
		}

		internal void PerformPause()
		{
			DispatchFragments(3);
			State = Started;
		}

		internal void PerformStop()
		{
			DispatchFragments(2);
			OnStop();
			State = Created;
		}

		internal void PerformDestroy()
		{
			DispatchFragments(0);
			OnDestroy();
			State = 0;
			Dialog.ForgetOwnedBy(this);
		}

		internal void MarkFinishing() => IsFinishing = true;
	}

	/// <summary>
	/// The system's part: boots the app, keeps the activity stack, starts and finishes activities on the
	/// main thread (Looper.MainLooper) and delivers Back. A driver reads <see cref="TopActivity"/> and
	/// <see cref="TopDialog"/>.
	/// </summary>
	public static class ActivityHost
	{
		private static readonly List<Activity> Stack = new List<Activity>();

		public static IReadOnlyList<Activity> Activities
		{
			get
			{
				lock (Stack)
					return Stack.ToArray();
			}
		}

		/// <summary>
		/// The activity on screen: the top one that is not finishing.
		/// </summary>
		public static Activity TopActivity
		{
			get
			{
				lock (Stack)
					return Stack.LastOrDefault(a => !a.IsFinishing);
			}
		}

		/// <summary>
		/// The dialog on screen: the last one shown over the top activity (or without an activity).
		/// </summary>
		public static Dialog TopDialog
		{
			get
			{
				var top = TopActivity;
				return Dialog.Showing.LastOrDefault(d => d.OwnerActivity == null || d.OwnerActivity == top);
			}
		}

		internal static Assembly ApplicationAssembly => Application.Context.GetType() == typeof(Application) ? null : Application.Context.GetType().Assembly;

		/// <summary>
		/// Starts the main thread, makes the app's [Application] class (or a plain Application), runs its
		/// OnCreate and starts its [Activity(MainLauncher = true)].
		/// </summary>
		public static Application Boot(Assembly appAssembly)
		{
			Looper.PrepareMainLooper();
			Application application = null;
			Looper.MainLooper.Send(() =>
			{
				var types = appAssembly.GetTypes();
				var type = types.FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && t.IsDefined(typeof(ApplicationAttribute))) ?? typeof(Application);
				application = (Application)Create(type);
				Application.SetCurrent(application);
				application.OnCreate();
				var launcher = types.FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
					?? throw new InvalidOperationException("No [Activity(MainLauncher = true)] in " + appAssembly.GetName().Name);
				application.StartActivity(new Intent(application, launcher).AddFlags(ActivityFlags.NewTask));
			});
			return application;
		}

		/// <summary>
		/// Back goes to the top dialog if there is one, else to the top activity.
		/// </summary>
		public static void Back() => Looper.MainLooper.Post(() =>
		{
			var dialog = TopDialog;
			if (dialog != null)
				dialog.OnBackPressed();
			else
				TopActivity?.OnBackPressed();
		});

		internal static void StartActivity(Intent intent) => Looper.MainLooper.Post(() => Launch(intent));

		/// <summary>
		/// The previous activity pauses, the new one is created, started and resumed, then the previous
		/// one stops (and goes, with NoHistory, or all others with ClearTask).
		/// </summary>
		private static void Launch(Intent intent)
		{
			var type = intent.ComponentType ?? throw new InvalidOperationException("The intent names no activity class.");
			var previous = TopActivity;
			if (previous?.State == Activity.Resumed)
				previous.PerformPause();
			var activity = (Activity)Create(type);
			lock (Stack)
				Stack.Add(activity);
			activity.PerformCreate(intent);
			if (!activity.IsFinishing)
			{
				activity.PerformStart();
				activity.PerformResume();
			}
			foreach (var other in Activities.Where(a => a != activity && (intent.Flags.HasFlag(ActivityFlags.ClearTask) || (a == previous && a.NoHistory))))
				other.MarkFinishing();
			Settle();
		}

		/// <summary>
		/// Finishing activities go; the others below the top stop, and the top comes to the front.
		/// </summary>
		internal static void Settle()
		{
			foreach (var activity in Activities.Reverse().Where(a => a.IsFinishing))
			{
				TakeDown(activity, 0);
				lock (Stack)
					Stack.Remove(activity);
			}
			var top = TopActivity;
			foreach (var activity in Activities.Where(a => a != top))
				TakeDown(activity, Activity.Created);
			if (top != null && top.State < Activity.Started)
				top.PerformStart();
			if (top != null && top.State < Activity.Resumed)
				top.PerformResume();
		}

		private static void TakeDown(Activity activity, int state)
		{
			if (activity.State == Activity.Resumed)
				activity.PerformPause();
			if (activity.State == Activity.Started && state < Activity.Started)
				activity.PerformStop();
			if (activity.State == Activity.Created && state == 0)
				activity.PerformDestroy();
		}

		private static object Create(Type type)
		{
			const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			return type.GetConstructor(all, null, Type.EmptyTypes, null) is ConstructorInfo plain
				? plain.Invoke(null)
				: type.GetConstructor(all, null, new[] { typeof(IntPtr), typeof(JniHandleOwnership) }, null).Invoke(new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer });
		}
	}

	/// <summary>
	/// A dialog window. While shown it is in <see cref="Showing"/> (newest last). Its buttons (as
	/// AlertDialog and the picker dialogs set them) are Button views: a tap runs the handler, then
	/// dismisses the dialog.
	/// </summary>
	public class Dialog : Java.Lang.Object, IDialogInterface
	{
		private static readonly List<Dialog> ShowingDialogs = new List<Dialog>();
		private readonly Dictionary<int, Button> _buttons = new Dictionary<int, Button>();
		private IDialogInterfaceOnCancelListener _cancelListener;
		private IDialogInterfaceOnDismissListener _dismissListener;
		private bool _created;

		public Dialog(Context context)
		{
			Context = context;
			OwnerActivity = context as Activity;
			Window = new Window(context);
		}

		public static IReadOnlyList<Dialog> Showing
		{
			get
			{
				lock (ShowingDialogs)
					return ShowingDialogs.ToArray();
			}
		}

		public Context Context { get; }
		public Activity OwnerActivity { get; set; }
		public Window Window { get; }
		public bool IsShowing { get; private set; }
		public string Title { get; private set; }
		public bool Cancelable { get; private set; } = true;

		/// <summary>
		/// The view set with SetContentView (or AlertDialog's SetView).
		/// </summary>
		public View ContentView => Window.Content.GetChildAt(0);

		public event EventHandler CancelEvent;

		public virtual void SetTitle(string title) => Title = title;

		public void SetContentView(View view)
		{
			Window.Content.RemoveAllViews();
			Window.Content.AddView(view);
		}

		public void SetContentView(int layoutResID) => SetContentView(LayoutInflater.From(Context).Inflate(layoutResID, null));

		public T FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById<T>(id);

		public void SetCancelable(bool flag) => Cancelable = flag;

		public void SetOnCancelListener(IDialogInterfaceOnCancelListener listener) => _cancelListener = listener;

		public void SetOnDismissListener(IDialogInterfaceOnDismissListener listener) => _dismissListener = listener;

		public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler)
		{
			var button = new Button(Context) { Text = text };
			button.Click += (sender, e) =>
			{
				handler?.Invoke(this, new DialogClickEventArgs(whichButton));
				Dismiss();
			};
			_buttons[whichButton] = button;
		}

		/// <summary>
		/// The button (DialogButtonType: -1 positive, -2 negative, -3 neutral), or null.
		/// </summary>
		public Button GetButton(int whichButton) => _buttons.TryGetValue(whichButton, out var button) ? button : null;

		public virtual void Show()
		{
			if (IsShowing)
				return;
			if (!_created)
			{
				_created = true;
				OnCreate(null);
			}
			IsShowing = true;
			lock (ShowingDialogs)
				ShowingDialogs.Add(this);
		}

		public virtual void Dismiss()
		{
			if (!IsShowing)
				return;
			IsShowing = false;
			lock (ShowingDialogs)
				ShowingDialogs.Remove(this);
			_dismissListener?.OnDismiss(this);
		}

		public virtual void Cancel()
		{
			if (!IsShowing)
				return;
			CancelEvent?.Invoke(this, EventArgs.Empty);
			_cancelListener?.OnCancel(this);
			Dismiss();
		}

		/// <summary>
		/// Back cancels a cancelable dialog.
		/// </summary>
		public virtual void OnBackPressed()
		{
			if (Cancelable)
				Cancel();
		}

		protected virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		internal static void ForgetOwnedBy(Activity activity)
		{
			lock (ShowingDialogs)
				ShowingDialogs.RemoveAll(d => d.OwnerActivity == activity);
		}
	}

	/// <summary>
	/// Its content view is the TimePicker; OK reports the picker's time, Cancel cancels.
	/// </summary>
	public class TimePickerDialog : Dialog, TimePicker.IOnTimeChangedListener
	{
		// Named as on Android: callers reach the picker by reflection on this field.
		private readonly TimePicker mTimePicker;

		public TimePickerDialog(Context context, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView) : base(context)
		{
			mTimePicker = new TimePicker(context);
			mTimePicker.SetTime(hourOfDay, minute);
			SetContentView(mTimePicker);
			SetButton((int)DialogButtonType.Positive, "OK", (sender, e) => callBack?.Invoke(this, new TimeSetEventArgs(mTimePicker.Hour, mTimePicker.Minute)));
			SetButton((int)DialogButtonType.Negative, "Cancel", (sender, e) => Cancel());
		}

		public virtual void OnTimeChanged(TimePicker view, int hourOfDay, int minute)
		{
		}

		public void UpdateTime(int hourOfDay, int minuteOfHour)
		{
			mTimePicker.Hour = hourOfDay;
			mTimePicker.Minute = minuteOfHour;
		}

		public class TimeSetEventArgs : EventArgs
		{
			public TimeSetEventArgs(int hourOfDay, int minute)
			{
				HourOfDay = hourOfDay;
				Minute = minute;
			}

			public int HourOfDay { get; }
			public int Minute { get; }
		}
	}

	/// <summary>
	/// Its content view is <see cref="DatePicker"/>; OK reports the picker's date, Cancel cancels.
	/// </summary>
	public class DatePickerDialog : Dialog
	{
		public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
		{
			DatePicker = new DatePicker(context);
			DatePicker.UpdateDate(year, monthOfYear, dayOfMonth);
			SetContentView(DatePicker);
			SetButton((int)DialogButtonType.Positive, "OK", (sender, e) => callBack?.Invoke(this, new DateSetEventArgs(DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth)));
			SetButton((int)DialogButtonType.Negative, "Cancel", (sender, e) => Cancel());
		}

		public DatePicker DatePicker { get; }

		public void UpdateDate(int year, int month, int dayOfMonth) => DatePicker.UpdateDate(year, month, dayOfMonth);

		public class DateSetEventArgs : EventArgs
		{
			public DateSetEventArgs(int year, int monthOfYear, int dayOfMonth)
			{
				Year = year;
				MonthOfYear = monthOfYear;
				DayOfMonth = dayOfMonth;
			}

			public int Year { get; }
			public int MonthOfYear { get; }
			public int DayOfMonth { get; }
			public DateTime Date => new DateTime(Year, MonthOfYear + 1, DayOfMonth);
		}
	}
}
