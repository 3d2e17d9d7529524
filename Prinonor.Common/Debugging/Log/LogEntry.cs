using System;

namespace Prinonor.Common.Debugging.Log
{
	/// <summary>
	/// One log message with its severity, time and the place in the code it came from.
	/// </summary>
	public class LogEntry
	{
		public LogEntry(Severity severity, string message, string caller, string path, int lineNumber)
		{
			Severity = severity;
			Message = message;
			Caller = caller;
			Path = path;
			LineNumber = lineNumber;
			Timestamp = DateTime.Now;
		}

		public string Message { get; }

		public Severity Severity { get; }

		/// <summary>
		/// Local time at which the entry was created.
		/// </summary>
		public DateTime Timestamp { get; }

		/// <summary>
		/// Name of the calling member.
		/// </summary>
		public string Caller { get; }

		public int LineNumber { get; }

		/// <summary>
		/// Full path of the source file of the caller.
		/// </summary>
		public string Path { get; }
	}
}
