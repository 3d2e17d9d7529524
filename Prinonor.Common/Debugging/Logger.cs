using System.Linq;
using System.Runtime.CompilerServices;
using Prinonor.Common.Debugging.Log;

namespace Prinonor.Common.Debugging
{
	/// <summary>
	/// Static logger. Each message becomes a <see cref="LogEntry"/> holding the caller, its file
	/// and line, and is handed to every registered <see cref="ILogTarget"/>.
	/// </summary>
	public static class Logger
	{
		private static readonly object TargetsLock = new object();

		/// <summary>
		/// Replaced as a whole on every change, so logging reads it without taking the lock.
		/// </summary>
		private static ILogTarget[] _targets = new ILogTarget[0];

		public static void AddTarget(ILogTarget target)
		{
			SimpleContracts.RequiresNotNull(target, nameof(target));
			lock (TargetsLock) _targets = _targets.Append(target).ToArray();
		}

		public static void RemoveTarget(ILogTarget target)
		{
			lock (TargetsLock) _targets = _targets.Where(t => t != target).ToArray();
		}

		public static void Trace(string message, [CallerMemberName] string caller = null, [CallerFilePath] string path = null, [CallerLineNumber] int lineNumber = 0) =>
			Log(Severity.Trace, message, caller, path, lineNumber);

		public static void Debug(string message, [CallerMemberName] string caller = null, [CallerFilePath] string path = null, [CallerLineNumber] int lineNumber = 0) =>
			Log(Severity.Debug, message, caller, path, lineNumber);

		public static void Info(string message, [CallerMemberName] string caller = null, [CallerFilePath] string path = null, [CallerLineNumber] int lineNumber = 0) =>
			Log(Severity.Info, message, caller, path, lineNumber);

		public static void Warning(string message, [CallerMemberName] string caller = null, [CallerFilePath] string path = null, [CallerLineNumber] int lineNumber = 0) =>
			Log(Severity.Warning, message, caller, path, lineNumber);

		public static void Error(string message, [CallerMemberName] string caller = null, [CallerFilePath] string path = null, [CallerLineNumber] int lineNumber = 0) =>
			Log(Severity.Error, message, caller, path, lineNumber);

		private static void Log(Severity severity, string message, string caller, string path, int lineNumber)
		{
			var entry = new LogEntry(severity, message, caller, path, lineNumber);
			foreach (var target in _targets)
				target.Log(entry);
		}
	}
}
