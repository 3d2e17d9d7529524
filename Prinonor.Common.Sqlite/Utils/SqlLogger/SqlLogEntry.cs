using Prinonor.Common.Debugging;
using Prinonor.Common.Debugging.Log;
using JetBrains.Annotations;
using SQLite;
using System;

namespace Prinonor.Common.Sqlite.Utils.SqlLogger
{
	/// <summary>
	/// Serializable version of a <see cref="LogEntry"/>
	/// </summary>
	[PublicAPI]
	public class SqlLogEntry
	{
		/// <summary>
		/// ID of the log message
		/// </summary>
		[PrimaryKey, AutoIncrement]
		public long Id { get; set; }

		/// <summary>
		/// Log message
		/// </summary>
		public string Message { get; set; }

		/// <summary>
		/// The <see cref="Debugging.Severity"/> of the message
		/// </summary>
		public Severity Severity { get; set; }

		/// <summary>
		/// Timestamp when the message occured
		/// </summary>
		public DateTime Timestamp { get; set; }

		/// <summary>
		/// Name of the calling the log message
		/// </summary>
		public string Caller { get; set; }

		/// <summary>
		/// Line number in which the log message occured
		/// </summary>
		public int LineNumber { get; set; }

		/// <summary>
		/// Name of the file containing the log message
		/// </summary>
		public string Path { get; set; }

		/// <summary>
		/// Serialization constructor
		/// </summary>
		public SqlLogEntry()
		{
		}

		/// <summary>
		/// Creates a serializable clone of the given <see cref="LogEntry"/>
		/// </summary>
		/// <param name="logEntry"></param>
		public SqlLogEntry(LogEntry logEntry)
		{
			// Id is not copied, so it stays 0 and the auto-increment primary key assigns a fresh
			// value on insert.
			Message = logEntry.Message;
			Severity = logEntry.Severity;
			Timestamp = logEntry.Timestamp;
			Caller = logEntry.Caller;
			LineNumber = logEntry.LineNumber;
			Path = logEntry.Path;
		}
	}
}
