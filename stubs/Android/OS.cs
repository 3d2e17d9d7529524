// Stand-in for the Android host (there is no Android here): Android.OS (bundles, build info, the main
// thread), Android.Util (log, layout attribute sets) and Android.Provider's secure settings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace Android.OS
{
	public interface IBinder
	{
	}

	public class Binder : Java.Lang.Object, IBinder
	{
	}

	public sealed class Bundle : Java.Lang.Object
	{
		private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		public Bundle()
		{
		}

		public object Get(string key) => _values.TryGetValue(key, out var value) ? value : null;

		public void PutInt(string key, int value) => _values[key] = value;

		public int GetInt(string key, int defaultValue = 0) => Get(key) is int value ? value : defaultValue;
	}

	public enum BuildVersionCodes
	{
		Lollipop = 21,
		Q = 29
	}

	public static class Build
	{
		/// <summary>
		/// What Android 8 and later report to apps.
		/// </summary>
		public static string Serial => "unknown";

		public static class VERSION
		{
			public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
		}
	}

	/// <summary>
	/// The app's main thread. The host starts it with <see cref="PrepareMainLooper"/> at boot; until then
	/// posted work runs at once on the caller's thread, so plain tests need no thread. An exception that
	/// escapes posted work (on Android it would end the app) is written to the log as AndroidRuntime.
	/// </summary>
	public sealed class Looper : Java.Lang.Object
	{
		private readonly Queue<Action> _queue = new Queue<Action>();
		private Thread _thread;
		private bool _busy;
		private DateTime _idleSince = DateTime.UtcNow;

		private Looper() => SynchronizationContext = new MainThreadContext(this);

		public static Looper MainLooper { get; } = new Looper();

		public static void PrepareMainLooper()
		{
			lock (MainLooper._queue)
			{
				if (MainLooper._thread != null)
					return;
				MainLooper._thread = new Thread(MainLooper.Loop) { IsBackground = true, Name = "main" };
				MainLooper._thread.Start();
			}
		}

		public bool IsCurrentThread => _thread == null || Thread.CurrentThread == _thread;

		public SynchronizationContext SynchronizationContext { get; }

		public void Post(Action action)
		{
			lock (_queue)
			{
				if (_thread != null)
				{
					_queue.Enqueue(action);
					Monitor.PulseAll(_queue);
					return;
				}
			}
			action();
		}

		/// <summary>
		/// Runs the action on the main thread and waits for it; its exception is thrown here.
		/// </summary>
		public void Send(Action action)
		{
			if (IsCurrentThread)
			{
				action();
				return;
			}
			ExceptionDispatchInfo error = null;
			using var done = new ManualResetEventSlim();
			Post(() =>
			{
				try
				{
					action();
				}
				catch (Exception e)
				{
					error = ExceptionDispatchInfo.Capture(e);
				}
				finally
				{
					done.Set();
				}
			});
			done.Wait();
			error?.Throw();
		}

		/// <summary>
		/// Waits until the main thread has had nothing to do for <paramref name="quiet"/>; false on timeout.
		/// </summary>
		public bool WaitForIdle(TimeSpan quiet, TimeSpan timeout)
		{
			var end = DateTime.UtcNow + timeout;
			lock (_queue)
			{
				while (_thread != null && (_busy || _queue.Count > 0 || DateTime.UtcNow - _idleSince < quiet))
				{
					if (DateTime.UtcNow >= end)
						return false;
					Monitor.Wait(_queue, 10);
				}
			}
			return true;
		}

		private void Loop()
		{
			SynchronizationContext.SetSynchronizationContext(SynchronizationContext);
			while (true)
			{
				Action action;
				lock (_queue)
				{
					while (_queue.Count == 0)
						Monitor.Wait(_queue);
					action = _queue.Dequeue();
					_busy = true;
				}
				try
				{
					action();
				}
				catch (Exception e)
				{
					Android.Util.Log.Error("AndroidRuntime", "FATAL EXCEPTION: main\n" + e);
				}
				finally
				{
					lock (_queue)
					{
						_busy = false;
						_idleSince = DateTime.UtcNow;
						Monitor.PulseAll(_queue);
					}
				}
			}
		}

		private sealed class MainThreadContext : SynchronizationContext
		{
			private readonly Looper _looper;

			public MainThreadContext(Looper looper) => _looper = looper;

			public override void Post(SendOrPostCallback d, object state) => _looper.Post(() => d(state));

			public override void Send(SendOrPostCallback d, object state) => _looper.Send(() => d(state));

			public override SynchronizationContext CreateCopy() => this;
		}
	}
}

namespace Android.Util
{
	public enum LogPriority
	{
		Verbose = 2,
		Debug = 3,
		Info = 4,
		Warn = 5,
		Error = 6
	}

	/// <summary>
	/// The system log: the newest 5000 records are kept in memory.
	/// </summary>
	public static class Log
	{
		private const int MaxRecords = 5000;
		private static readonly List<Record> Records = new List<Record>();

		public static IReadOnlyList<Record> Entries
		{
			get
			{
				lock (Records)
					return Records.ToArray();
			}
		}

		public static int Verbose(string tag, string msg) => WriteLine(LogPriority.Verbose, tag, msg);

		public static int Debug(string tag, string msg) => WriteLine(LogPriority.Debug, tag, msg);

		public static int Info(string tag, string msg) => WriteLine(LogPriority.Info, tag, msg);

		public static int Warn(string tag, string msg) => WriteLine(LogPriority.Warn, tag, msg);

		public static int Error(string tag, string msg) => WriteLine(LogPriority.Error, tag, msg);

		public static int WriteLine(LogPriority priority, string tag, string msg)
		{
			var record = new Record(DateTime.Now, priority, tag, msg);
			lock (Records)
			{
				Records.Add(record);
				if (Records.Count > MaxRecords)
					Records.RemoveRange(0, Records.Count - MaxRecords);
			}
			return msg?.Length ?? 0;
		}

		public sealed class Record
		{
			public Record(DateTime time, LogPriority priority, string tag, string message)
			{
				Time = time;
				Priority = priority;
				Tag = tag;
				Message = message;
			}

			public DateTime Time { get; }
			public LogPriority Priority { get; }
			public string Tag { get; }
			public string Message { get; }

			public override string ToString() => $"{Time:HH:mm:ss.fff} {Priority.ToString()[0]}/{Tag}: {Message}";
		}
	}

	/// <summary>
	/// The attributes of one element of a layout file, in file order. A null namespace matches any.
	/// </summary>
	public interface IAttributeSet
	{
		int AttributeCount { get; }
		string PositionDescription { get; }
		string GetAttributeName(int index);
		string GetAttributeNamespace(int index);
		string GetAttributeValue(int index);
		string GetAttributeValue(string namespaceURI, string name);
		bool GetAttributeBooleanValue(string namespaceURI, string attribute, bool defaultValue);
		int GetAttributeResourceValue(string namespaceURI, string attribute, int defaultValue);
	}

	/// <summary>
	/// Keeps every attribute of a layout element as written, e.g.
	/// <c>attrs.GetAttributeValue(XmlAttributeSet.AppNamespace, "MvxBind")</c>.
	/// </summary>
	public class XmlAttributeSet : Java.Lang.Object, IAttributeSet
	{
		public const string AndroidNamespace = "http://schemas.android.com/apk/res/android";
		public const string AppNamespace = "http://schemas.android.com/apk/res-auto";

		private readonly List<XAttribute> _attributes;

		public XmlAttributeSet(XElement element, string file)
		{
			_attributes = element.Attributes().Where(a => !a.IsNamespaceDeclaration).ToList();
			var line = ((IXmlLineInfo)element).HasLineInfo() ? " line " + ((IXmlLineInfo)element).LineNumber : "";
			PositionDescription = $"{file}{line}: <{element.Name.LocalName}>";
		}

		public int AttributeCount => _attributes.Count;

		public string PositionDescription { get; }

		public string GetAttributeName(int index) => _attributes[index].Name.LocalName;

		public string GetAttributeNamespace(int index) => _attributes[index].Name.NamespaceName;

		public string GetAttributeValue(int index) => _attributes[index].Value;

		public string GetAttributeValue(string namespaceURI, string name) =>
			_attributes.FirstOrDefault(a => a.Name.LocalName == name && (namespaceURI == null || a.Name.NamespaceName == namespaceURI))?.Value;

		public bool GetAttributeBooleanValue(string namespaceURI, string attribute, bool defaultValue) =>
			bool.TryParse(GetAttributeValue(namespaceURI, attribute), out var value) ? value : defaultValue;

		public int GetAttributeResourceValue(string namespaceURI, string attribute, int defaultValue)
		{
			var id = Android.Content.Res.Resources.Shared.ResolveReference(GetAttributeValue(namespaceURI, attribute));
			return id == 0 ? defaultValue : id;
		}
	}
}

namespace Android.Provider
{
	public static class Settings
	{
		public static class Secure
		{
			public const string AndroidId = "android_id";

			private static readonly object Gate = new object();

			/// <summary>
			/// ANDROID_ID is made once per data folder (the app's MyDocuments) and kept there.
			/// </summary>
			public static string GetString(Android.Content.ContentResolver resolver, string name)
			{
				if (name != AndroidId)
					return null;
				var folder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
				var path = Path.Combine(string.IsNullOrEmpty(folder) ? AppContext.BaseDirectory : folder, "android_id");
				lock (Gate)
				{
					if (!File.Exists(path))
					{
						Directory.CreateDirectory(Path.GetDirectoryName(path));
						File.WriteAllText(path, Guid.NewGuid().ToString("N").Substring(0, 16));
					}
					return File.ReadAllText(path).Trim();
				}
			}
		}
	}
}
