/*
 * Keeps one SQLite connection per label, and a null label always stands for "MAIN".
 * SetupConnection builds the database path from the configuration's base path and the per-label
 * file name, opens the connection, registers it, and then raises ConnectionSetup. ApplySchema only
 * works on a label that SetupConnection has already registered; it stores the schema manager and
 * runs Update on it, or Recreate when ForceSchemaRecreation is set. CloseConnection unregisters
 * the label before closing the connection synchronously. Every read or write of the dictionary
 * happens under _connectionsLock.
 */
using Prinonor.Common.Debugging;
using Prinonor.Common.Sqlite.Configurations;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Events;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JetBrains.Annotations;
using SQLite;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;

namespace Prinonor.Common.Sqlite.Services
{
	public class DatabaseConnectionService : IDatabaseConnectionService
	{
		[PublicAPI]
		public bool ForceSchemaRecreation { get; }

		[PublicAPI]
		public SQLiteOpenFlags OpenFlags { get; } = SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite;

		/// <summary>
		/// Keys are resolved labels and so are never null; the dictionary is read and changed only
		/// while _connectionsLock is held.
		/// </summary>
		private readonly IDictionary<string, ConnectionEntry> _connections = new Dictionary<string, ConnectionEntry>();

		private readonly object _connectionsLock = new object();
		private readonly IDatabaseConfiguration _databaseConfiguration;

		/// <summary>
		/// Schema stays null until ApplySchema is called for this label.
		/// </summary>
		private class ConnectionEntry
		{
			public readonly SQLiteAsyncConnectionExt Connection;
			public ISchemaManager Schema;

			public ConnectionEntry(SQLiteAsyncConnectionExt connection) => Connection = connection;
		}

		public DatabaseConnectionService([NotNull] IDatabaseConfiguration databaseConfiguration)
		{
			SimpleContracts.RequiresNotNull(databaseConfiguration, nameof(databaseConfiguration));
			_databaseConfiguration = databaseConfiguration;
		}

		/// <inheritdoc cref="IDatabaseProvider.MainConnection" />
		[PublicAPI]
		public SQLiteAsyncConnectionExt MainConnection => GetConnectionByLabel("MAIN");


		/// <inheritdoc cref="IDatabaseProvider.GetConnectionByLabel" />
		[PublicAPI]
		public SQLiteAsyncConnectionExt GetConnectionByLabel([CanBeNull] string connectionLabel) =>
			GetConnectionEntryByLabel(connectionLabel)?.Connection;

		[CanBeNull]
		private ConnectionEntry GetConnectionEntryByLabel([CanBeNull] string connectionLabel)
		{
			connectionLabel = ResolveConnectionLabel(connectionLabel);

			lock (_connectionsLock)
			{
				// TryGetValue leaves connectionEntry null for an unknown label, so callers get
				// null rather than an exception.
				_connections.TryGetValue(connectionLabel, out var connectionEntry);
				return connectionEntry;
			}
		}

		/// <inheritdoc cref="IDatabaseSetup.SetupConnection" />
		[PublicAPI]
		public SQLiteAsyncConnectionExt SetupConnection([CanBeNull] string connectionLabel = null)
		{
			connectionLabel = ResolveConnectionLabel(connectionLabel);

			var connectionString = BuildConnectionString(connectionLabel);

			SQLiteAsyncConnectionExt connection;

			lock (_connectionsLock)
			{
				// The check and the insert run under one lock, so two threads cannot both create a
				// connection for the same label; a second SetupConnection(null) fails once "MAIN"
				// exists.
				if (_connections.ContainsKey(connectionLabel))
					throw new InvalidOperationException($"A connection with label {connectionLabel} has already been setup");

				connection = CreateSqliteConnection(connectionString);
				_connections[connectionLabel] = new ConnectionEntry(connection);
			}


			// Raised after the lock is released, so handlers run without holding the dictionary
			// lock.
			ConnectionSetup?.Invoke(this, new ConnectionEventArgs(connection));
			return connection;
		}

		public event EventHandler<ConnectionEventArgs> ConnectionSetup;

		/// <summary>
		/// Close a database connection for the given label if it has been setup.
		/// </summary>
		/// <param name="connectionLabel">
		/// Database connection label, optional and defaults to the main connection
		/// </param>
		[PublicAPI]
		public void CloseConnection(string connectionLabel = null)
		{
			connectionLabel = ResolveConnectionLabel(connectionLabel);

			SQLiteAsyncConnectionExt asyncConnection;

			lock (_connectionsLock)
			{
				// GetConnectionByLabel takes _connectionsLock again; C# locks are reentrant on the
				// same thread, so this nesting does not deadlock.
				asyncConnection = GetConnectionByLabel(connectionLabel);

				if (asyncConnection == null)
					throw new InvalidOperationException($"There is no connection with label {connectionLabel}");

				// The entry is removed before closing, so later lookups return null even if Close
				// throws.
				_connections.Remove(connectionLabel);
			}

			TryCloseConnection(asyncConnection);
		}

		/// <summary>
		/// Exceptions from Close are caught and only logged as a warning, so CloseConnection
		/// returns normally even when closing fails.
		/// </summary>
		private void TryCloseConnection(SQLiteAsyncConnectionExt asyncConnection)
		{
			// No choice we have to block we have no async close method
			try { asyncConnection.SynchronousConnection.Close(); }
			catch (Exception e) { Logger.Warning("Could not close Database Connection! " + e); }
		}

		/// <summary>
		/// Path.Combine joins the configured base directory with the file name that the
		/// configuration returns for this label.
		/// </summary>
		private string BuildConnectionString(string connectionLabel) =>
			IO.Path.Combine(_databaseConfiguration.DatabaseBasePath, _databaseConfiguration.DatabaseFilename(connectionLabel));

		/// <inheritdoc cref="IDatabaseSetup.ApplySchema" />
		[PublicAPI]
		public Task ApplySchema(ISchemaManager schema, string connectionLabel = null)
		{
			connectionLabel = ResolveConnectionLabel(connectionLabel);

			ConnectionEntry connectionEntry;
			lock (_connectionsLock)
			{
				connectionEntry = GetConnectionEntryByLabel(connectionLabel);

				if (connectionEntry == null)
					throw new InvalidOperationException($"There is no connection with label {connectionLabel}");
			}

			// The schema is recorded before the update task runs and stays recorded even if that
			// task later faults.
			connectionEntry.Schema = schema;
			return ApplySchema(schema, connectionEntry.Connection);
		}

		private Task ApplySchema(ISchemaManager schema, SQLiteAsyncConnectionExt connection) =>
			ForceSchemaRecreation ? schema.Recreate(connection) : schema.Update(connection);

		private static string ResolveConnectionLabel([CanBeNull] string connectionLabel) =>
			connectionLabel ?? "MAIN";

		/// <summary>
		/// Virtual so derived services can supply their own connection; storeDateTimeAsTicks makes
		/// DateTime values persist as tick integers.
		/// </summary>
		protected virtual SQLiteAsyncConnectionExt CreateSqliteConnection(string databasePath)
		{
			var sqlCon = new SQLiteConnectionWithLock(new SQLiteConnectionString(databasePath, OpenFlags, storeDateTimeAsTicks: true));
			return new SQLiteAsyncConnectionExt(sqlCon);
		}
	}
}
