using Prinonor.Common.Debugging;
using Prinonor.Common.Debugging.Log;
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite.Database;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Prinonor.Common.Sqlite.Utils.SqlLogger
{
	/// <summary>
	/// SQLite log target
	/// </summary>
	public sealed class SqlLogTarget : ILogTarget
	{
		private readonly Func<Task<SQLiteAsyncConnection>> _connectionFunction;
		private readonly Severity _minSeverity;
		private readonly uint _maxBufferSize;

		/// <summary>
		/// Holds entries logged while the connection function returned null. Later calls write
		/// these out before their own entry, so stored order follows logging order.
		/// </summary>
		private readonly ConcurrentQueue<LogEntry> _buffer = new ConcurrentQueue<LogEntry>();

		/// <summary>
		/// Initializes a new SQL log target that writes all log messages
		/// to the database and creates it if needed
		/// </summary>
		/// <param name="connectionFunction">
		/// <see cref="Func{TResult}"/> to retrieve the
		/// <see cref="SQLiteAsyncConnection"/> to be used for logging
		/// </param>
		/// <param name="minSeverity">
		/// Minimum <see cref="Severity"/> to be logged,
		/// other messages will be discarded.
		/// Optional, is set to <see cref="Severity.Information"/> by default
		/// </param>
		/// <param name="maxBufferSize">
		/// The maximum amount of <see cref="LogEntry"/>s
		/// the log target will buffer if it cannot connect to the database
		/// when the entry is logged. In oder to save memory, its recommend
		/// to use a lower buffer size and restart the application if its logging fails for a long period of time.
		/// Optional, defaults to 100
		/// </param>
		public SqlLogTarget(Func<Task<SQLiteAsyncConnection>> connectionFunction, Severity minSeverity = Severity.Information, uint maxBufferSize = 100)
		{
			_connectionFunction = SimpleContracts.NotNull(connectionFunction);
			_minSeverity = minSeverity;
			_maxBufferSize = maxBufferSize;
		}

		/// <inheritdoc />
		public void Log(LogEntry entry) => LogAsync(entry).FireAndForget();

		private async Task LogAsync(LogEntry entry)
		{
			// Skips the error message that LogAsync itself logs when saving fails, and the overflow
			// warning of LimitQueueSize. Without this, a broken database or a full buffer would send
			// each message back into this target again and again.
			if (IsLogMethod(entry)) return;
			if (entry.Severity < _minSeverity) return;

			try { await DoLog(entry).AnyContext(); }
			catch (Exception e) { Logger.Error("Could not save log entry in Database! " + e); }
		}

		/// <summary>
		/// Matches by method name and file name, so renaming LogAsync, LimitQueueSize or this file
		/// stops the check from matching.
		/// </summary>
		private static bool IsLogMethod(LogEntry entry) => (entry.Caller == nameof(LogAsync) || entry.Caller == nameof(LimitQueueSize)) &&
														   entry.Path.EndsWith(nameof(SqlLogTarget) + ".cs");

		private async Task DoLog(LogEntry entry)
		{
			// A null connection means no database exists yet. The entry is then buffered and not
			// dropped.
			var connection = await _connectionFunction().AnyContext();
			if (connection == null)
			{
				_buffer.Enqueue(entry);
				LimitQueueSize();
			}
			else
			{
				// If an insert throws partway through, the entries already dequeued are lost and
				// the rest stay queued for the next call.
				while (_buffer.TryDequeue(out var buffered))
				{
					await connection.InsertAsync(new SqlLogEntry(buffered)).AnyContext();
				}
				await connection.InsertAsync(new SqlLogEntry(entry)).AnyContext();
			}
		}

		private void LimitQueueSize()
		{
			// Count and dequeue are separate steps, so concurrent calls can briefly let the buffer
			// go over the limit. The loop below trims it again.
			if (_buffer.Count <= _maxBufferSize) return;

			Logger.Warning("Keine Connection zum Loggen vorhanden und Nachrichtenpuffer übergelaufen! Datenbankkonnektivität überprüfen oder die Puffergröße erhöhen.");
			// Drops the oldest entries first, which keeps the newest ones. With a maximum of 100
			// and 101 entries queued, one entry is removed.
			while (_buffer.Count > _maxBufferSize && _buffer.TryDequeue(out var _)) { }
		}
	}
}
