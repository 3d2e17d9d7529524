/*
 * Gives derived classes a SQLite connection, both as the async wrapper and as the underlying
 * synchronous connection with its own lock.
 */
using Prinonor.Common;
using Prinonor.Common.Sqlite;
using Prinonor.Common.Sqlite.Database;
using JetBrains.Annotations;
using SQLite;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;

namespace Prinonor.EntityModel.SQLite
{
    public abstract class SqliteConnectionHolder
    {
        [CanBeNull] private readonly IDatabaseProvider _databaseProvider;

        [NotNull] private readonly string _connectionLabel;

        [CanBeNull] private readonly SQLiteAsyncConnectionExt _connection;

        /// <summary>
        /// Resolved on every access: looked up by label from the provider when one is set,
        /// otherwise the connection passed to the constructor.
        /// </summary>
        protected SQLiteAsyncConnectionExt Connection =>
            _databaseProvider != null ? _databaseProvider.GetConnectionByLabel(_connectionLabel) : _connection;

        protected SQLiteConnectionWithLock LockingConnection => Connection.SynchronousConnection;

        internal SqliteConnectionHolder([NotNull] SQLiteAsyncConnectionExt connection)
        {
            // A null here would make Connection and LockingConnection return or dereference null
            // whenever no provider is set.
            SimpleContracts.RequiresNotNull(connection, nameof(connection));

            _connection = connection;
        }
    }
}
