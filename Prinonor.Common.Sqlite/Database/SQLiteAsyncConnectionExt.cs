using System;
using System.Linq.Expressions;
using SQLite;

namespace Prinonor.Common.Sqlite.Database
{
	public class SQLiteAsyncConnectionExt : SQLiteAsyncConnection
	{
		// Added to avoid downcasting
		public SQLiteConnectionWithLock SynchronousConnection => this.GetConnection();

		// Added to avoid downcasting
		public TableMapping GetMapping<T>() => SynchronousConnection.GetMapping<T>();

        // Added to avoid downcasting
		public TableMapping GetMapping(Type type, CreateFlags createFlags = CreateFlags.None) => SynchronousConnection.GetMapping(type, createFlags);

        /// <summary>
        /// Wraps a locking connection so the synchronous connection stays reachable.
        /// </summary>
        public SQLiteAsyncConnectionExt(SQLiteConnectionWithLock connection) : base(connection) { }

        /// <summary>
        /// Returns whether a given table exists
        /// </summary>
        /// <param name="type">The type of model to look for</param>
        public bool TableExists(Type type) {
            // The table name is bound as a parameter and matched against table entries in
            // sqlite_master, under the connection's lock like every asynchronous call.
            using var connectionLock = SynchronousConnection.Lock();
            var cmd = SynchronousConnection.CreateCommand("SELECT name FROM sqlite_master WHERE type='table' AND name=?", GetMapping(type).TableName);
            var result = cmd.ExecuteScalar<string>();
            // ExecuteScalar gives null when no row matches.
            return result != null;
        }
	}
}
