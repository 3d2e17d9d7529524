/*
 * Hands out SQLite connections: one lazily created main connection, and one user connection for a
 * single staff member at a time. Each kind is guarded by its own AsyncLock, so concurrent callers
 * don't set up a connection or apply a schema twice. A schema is applied only when a connection is
 * first set up; later calls reuse the provider's connection. Main transactions go through a
 * SqliteTransactionable that is created together with the main connection.
 */
using System;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Services;
using Prinonor.EntityModel.Sqlite.Transactional;
using Nito.AsyncEx;

namespace AlsaNix.Core.Services.Database
{
    public class DatabaseService : IDatabaseService
    {
        private readonly IDatabaseConnectionService _databaseProvider;
        private readonly IAppSchemaManager _appSchemaManager;
        private SqliteTransactionable _mainTransactionable;
        private DbConnection _userConnection;
        private readonly AsyncLock _mainConnectionLock = new AsyncLock();
        private readonly AsyncLock _activeUserConnectionLock = new AsyncLock();

        public DatabaseService(IDatabaseConnectionService databaseProvider, IAppSchemaManager appSchemaManager)
        {
            _databaseProvider = databaseProvider.NotNull();
            _appSchemaManager = appSchemaManager.NotNull();
        }

        public async Task<SQLiteAsyncConnectionExt> MainConnection()
        {
            // Checking and creating under the lock keeps two concurrent first calls from both
            // running SetupConnection and ApplySchema.
            using (await _mainConnectionLock.LockAsync())
            {
                var connection = _databaseProvider.MainConnection;
                if (connection == null)
                {
                    connection = _databaseProvider.SetupConnection();
                    _mainTransactionable = new SqliteTransactionable(connection);

                    await _databaseProvider.ApplySchema(_appSchemaManager.MainManager).AnyContext();
                }

                return connection;
            }
        }

        public async Task RunInMainTransaction(Func<SQLiteAsyncConnectionExt, Task> action)
        {
            // MainConnection is awaited first because _mainTransactionable is assigned there when
            // the main connection is set up.
            var connection = await MainConnection().AnyContext();
            await _mainTransactionable.RunInTransaction(() => action(connection)).AnyContext();
        }

        public async Task<T> RunInMainTransaction<T>(Func<SQLiteAsyncConnectionExt, Task<T>> action)
        {
            var connection = await MainConnection().AnyContext();
            return await _mainTransactionable.RunInTransaction(() => action(connection)).AnyContext();
        }

        public async Task<DbConnection> UserConnection(long staffId)
        {
            staffId.RequiresNotNull();

            using (await _activeUserConnectionLock.LockAsync())
            {
                // Asking again for the current staff id returns the cached object unchanged.
                if (_userConnection?.StaffId == staffId)
                {
                    return _userConnection;
                }

                // Only one user connection is kept. Switching staff closes the previous connection
                // through its label before the new one is opened.
                if (_userConnection != null)
                {
                    _databaseProvider.CloseConnection(_userConnection.StaffId.ToString());
                }

                // The label is the staff id as text, so 42 becomes "42"; the same label is used
                // when closing.
                var label = staffId.ToString();
                var connection = _databaseProvider.GetConnectionByLabel(label);
                // Schema is applied only when the provider has no connection under this label yet.
                if (connection == null)
                {
                    connection = _databaseProvider.SetupConnection(label);
                    await _databaseProvider.ApplySchema(_appSchemaManager.UserManager, label).AnyContext();
                }

                // A new DbConnection and transactionable are built even when the provider already
                // held a connection under this label.
                var userTransactionable = new SqliteTransactionable(connection);
                _userConnection = new DbConnection(staffId, connection, userTransactionable);

                return _userConnection;
            }
        }

        public Task CloseUserConnection(long staffId)
        {
            // Closing an id that is not the current user's does nothing, and the call completes
            // synchronously.
            if (_userConnection != null && _userConnection.StaffId == staffId)
            {
                _databaseProvider.CloseConnection(staffId.ToString());
                _userConnection = null;
            }

            return Task.CompletedTask;
        }
    }
}
