// Stands in for an Android device (there is no Android here): boots the app on the Android host
// stand-in in a data folder of its own, delivers the user's input (typing, taps, list rows, menu items,
// dialog buttons, pickers, swipes, Back, the network switch) on the main thread, and waits until the
// screen settles before it is read.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using Log = Android.Util.Log;

namespace AlsaNix.Device
{
	/// <summary>
	/// The device a user (or a test) drives: one command a line, then the settled screen (see
	/// <see cref="Screen"/>).
	/// </summary>
	public sealed class VirtualDevice
	{
		private Log.Record _lastShownLog;

		private VirtualDevice()
		{
		}

		/// <summary>
		/// How long the screen must stay the same before it counts as settled.
		/// </summary>
		public TimeSpan Quiet { get; set; } = TimeSpan.FromMilliseconds(400);

		/// <summary>
		/// The longest wait for the screen to settle, or for a text to show.
		/// </summary>
		public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(30);

		/// <summary>
		/// Boots the app (its [Application] class, then its launcher activity) with the data folder as
		/// its home, so that its documents folder is data/Documents, and with the registry address of the
		/// backend. One device a process: the host it runs on is the process's.
		/// </summary>
		public static VirtualDevice Boot(string dataFolder, string registryUrl)
		{
			dataFolder = Path.GetFullPath(dataFolder);
			Directory.CreateDirectory(Path.Combine(dataFolder, "Documents"));
			Environment.SetEnvironmentVariable("HOME", dataFolder);
			if (registryUrl != null)
				Environment.SetEnvironmentVariable("ALSANIX_REGISTRY_URL", registryUrl);
			var device = new VirtualDevice();
			ActivityHost.Boot(Assembly.Load("AlsaNix.Droid"));
			return device;
		}

		/// <summary>
		/// Runs one command line and returns the settled screen, after any error and the log's new
		/// warnings and errors.
		/// </summary>
		public string Run(string line)
		{
			string error = null;
			try
			{
				Do(line);
			}
			catch (Exception e)
			{
				error = "! " + (e is TargetInvocationException ? e.InnerException : e).Message + Environment.NewLine;
			}
			return error + Settle();
		}

		/// <summary>
		/// Waits until the main thread is idle, no work waits for the thread pool, and the screen has
		/// not changed for <see cref="Quiet"/> with no spinner turning (or for 2 s with one), then
		/// returns it with the log's new warnings and errors.
		/// </summary>
		public string Settle()
		{
			var end = DateTime.UtcNow + Timeout;
			var screen = ReadScreen();
			var since = DateTime.UtcNow;
			while (DateTime.UtcNow - since < (screen.Contains(" spinning\n") ? TimeSpan.FromSeconds(2) : Quiet) && DateTime.UtcNow < end)
			{
				Thread.Sleep(20);
				Looper.MainLooper.WaitForIdle(TimeSpan.FromMilliseconds(20), TimeSpan.FromSeconds(5));
				var now = ReadScreen();
				if (now == screen && ThreadPool.PendingWorkItemCount == 0)
					continue;
				screen = now;
				since = DateTime.UtcNow;
			}
			return NewLog() + screen;
		}

		/// <summary>
		/// Waits until the screen shows the text; throws with the screen when it does not in time.
		/// </summary>
		public string WaitFor(string text)
		{
			var end = DateTime.UtcNow + Timeout;
			string screen;
			while (!(screen = ReadScreen()).Contains(text))
			{
				if (DateTime.UtcNow > end)
					throw new TimeoutException($"\"{text}\" not shown on:\n{NewLog()}{screen}");
				Thread.Sleep(20);
			}
			return Settle();
		}

		/// <summary>
		/// The screen as it is now.
		/// </summary>
		public string ReadScreen() => OnMain(Screen.Print);

		/// <summary>
		/// The text of the view with the handle (the error of a TextInputLayout).
		/// </summary>
		public string Text(string handle) => OnMain(() => Screen.Find(handle) switch
		{
			Google.Android.Material.TextField.TextInputLayout layout => layout.Error,
			TextView text => text.Text,
			var view => throw new InvalidOperationException($"{handle} is a {view.GetType().Name}")
		});

		/// <summary>
		/// Runs one command line without waiting for the screen; throws when it cannot be done.
		/// </summary>
		public void Do(string line)
		{
			var words = Words(line.Trim());
			if (words.Length == 0)
				return;
			string Arg(int i) => words.Length > i ? words[i] : throw new InvalidOperationException("Missing argument: " + string.Join(" ", words));
			switch (words[0])
			{
				case "type":
					OnMain(() =>
					{
						var view = Usable(Arg(1)) as TextView ?? throw new InvalidOperationException(words[1] + " takes no text.");
						view.RequestFocus();
						view.Text = words.Length > 2 ? words[2] : "";
					});
					break;
				case "tap":
					OnMain(() => Usable(Arg(1)).PerformClick());
					break;
				case "longtap":
					OnMain(() => Usable(Arg(1)).PerformLongClick());
					break;
				case "row":
				case "longrow":
					OnMain(() =>
					{
						var list = Usable(Arg(1)) as RecyclerView ?? throw new InvalidOperationException(words[1] + " is no list.");
						var position = int.Parse(Arg(2));
						list.ScrollToPosition(position);
						var row = list.FindViewHolderForAdapterPosition(position)?.ItemView ?? throw new InvalidOperationException($"{words[1]} has no row {position}.");
						if (words[0] == "row")
							row.PerformClick();
						else
							row.PerformLongClick();
					});
					break;
				case "menu":
				case "up":
					OnMain(() =>
					{
						var toolbar = Screen.Front().Select(e => e.View).OfType<Toolbar>().FirstOrDefault(t => t.IsShown) ?? throw new InvalidOperationException("No toolbar on the screen.");
						var done = words[0] == "up"
							? toolbar.PerformNavigationClick()
							: toolbar.PerformMenuItemClick(toolbar.Context.Resources.GetIdentifier(Arg(1), "id", null));
						if (!done)
							throw new InvalidOperationException("Nothing to tap: " + string.Join(" ", words));
					});
					break;
				case "button":
					OnMain(() =>
					{
						var which = Array.IndexOf(new[] { "positive", "negative", "neutral" }, Arg(1));
						var button = TopDialog().GetButton(-1 - which) ?? throw new InvalidOperationException("The dialog has no button " + words[1]);
						button.PerformClick();
					});
					break;
				case "item":
					OnMain(() => (TopDialog() as AlertDialog ?? throw new InvalidOperationException("The dialog has no items.")).ClickItem(int.Parse(Arg(1))));
					break;
				case "date":
					OnMain(() =>
					{
						var date = DateTime.ParseExact(Arg(1), "yyyy-MM-dd", null);
						var dialog = TopDialog() as DatePickerDialog ?? throw new InvalidOperationException("No date picker on the screen.");
						dialog.UpdateDate(date.Year, date.Month - 1, date.Day);
						dialog.GetButton(-1).PerformClick();
					});
					break;
				case "time":
					OnMain(() =>
					{
						var time = TimeSpan.ParseExact(Arg(1), "hh\\:mm", null);
						var dialog = TopDialog() as TimePickerDialog ?? throw new InvalidOperationException("No time picker on the screen.");
						((TimePicker)dialog.ContentView).SetTime(time.Hours, time.Minutes);
						dialog.GetButton(-1).PerformClick();
					});
					break;
				case "swipe":
					Swipe(Arg(1) == "left" ? -1 : Arg(1) == "right" ? 1 : throw new InvalidOperationException("swipe left or swipe right"), words.Length > 2 ? words[2] : null);
					break;
				case "back":
					ActivityHost.Back();
					break;
				case "launch":
					OnMain(() =>
					{
						if (ActivityHost.TopActivity != null)
							throw new InvalidOperationException("The app is open.");
						var launcher = Application.Context.GetType().Assembly.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
						Application.Context.StartActivity(new Android.Content.Intent(Application.Context, launcher).AddFlags(Android.Content.ActivityFlags.NewTask));
					});
					break;
				case "network":
					Xamarin.Essentials.Connectivity.SwitchedOff = Arg(1) == "off";
					ModernHttpClient.NativeMessageHandler.NetworkOff = Arg(1) == "off";
					break;
				case "wait":
					Thread.Sleep(TimeSpan.FromSeconds(words.Length > 1 ? double.Parse(words[1]) : 0));
					break;
				default:
					throw new InvalidOperationException("Unknown command: " + words[0]);
			}
		}

		/// <summary>
		/// A fling across the list (or the view named): down, move, and up 500 px further after 200 ms.
		/// </summary>
		private void Swipe(int direction, string handle)
		{
			OnMain(() =>
			{
				var view = handle != null ? Usable(handle) : Screen.Front().Select(e => e.View).OfType<RecyclerView>().FirstOrDefault(v => v.IsShown)
					?? throw new InvalidOperationException("Nothing to swipe on the screen.");
				float start = direction < 0 ? 600 : 100;
				view.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, start, 400, MetaKeyStates.None));
				view.DispatchTouchEvent(MotionEvent.Obtain(0, 100, MotionEventActions.Move, start + direction * 250, 400, MetaKeyStates.None));
				view.DispatchTouchEvent(MotionEvent.Obtain(0, 200, MotionEventActions.Up, start + direction * 500, 400, MetaKeyStates.None));
			});
		}

		/// <summary>
		/// The command, then a word or a "quoted text", then the rest of the line.
		/// </summary>
		private static string[] Words(string line)
		{
			var command = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			if (command.Length < 2)
				return command;
			var rest = command[1].TrimStart();
			var end = rest.StartsWith("\"") ? rest.IndexOf('"', 1) + 1 : rest.IndexOf(' ');
			return end <= 0 || end >= rest.Length ? new[] { command[0], rest } : new[] { command[0], rest.Substring(0, end), rest.Substring(end + 1) };
		}

		private static Dialog TopDialog() => ActivityHost.TopDialog ?? throw new InvalidOperationException("No dialog on the screen.");

		private static View Usable(string handle)
		{
			var view = Screen.Find(handle);
			if (!view.IsShown)
				throw new InvalidOperationException(handle + " is not visible.");
			if (!view.Enabled)
				throw new InvalidOperationException(handle + " is disabled.");
			return view;
		}

		/// <summary>
		/// The log's warnings and errors since the last screen, one line each.
		/// </summary>
		private string NewLog()
		{
			var entries = Log.Entries;
			var start = _lastShownLog == null ? 0 : Array.IndexOf(entries.ToArray(), _lastShownLog) + 1;
			_lastShownLog = entries.LastOrDefault() ?? _lastShownLog;
			return string.Concat(entries.Skip(start).Where(e => e.Priority >= Android.Util.LogPriority.Warn)
				.Select(e => $"! {e.Priority.ToString()[0]}/{e.Tag}: {e.Message.Split('\n')[0]}{Environment.NewLine}"));
		}

		private void OnMain(Action action) => OnMain<object>(() =>
		{
			action();
			return null;
		});

		/// <summary>
		/// Runs on the main thread and waits for it, at most <see cref="Timeout"/>.
		/// </summary>
		private T OnMain<T>(Func<T> function)
		{
			T result = default;
			Exception error = null;
			// Not disposed: after a timeout the main thread may still set it.
			var done = new ManualResetEventSlim();
			Looper.MainLooper.Post(() =>
			{
				try
				{
					result = function();
				}
				catch (Exception e)
				{
					error = e;
				}
				finally
				{
					done.Set();
				}
			});
			if (!done.Wait(Timeout))
				throw new TimeoutException("The main thread is busy.");
			if (error != null)
				throw error;
			return result;
		}
	}
}
