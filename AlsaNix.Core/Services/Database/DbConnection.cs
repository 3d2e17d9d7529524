/*
 * Bundles a staff id with its SQLite connection and the transactionable that wraps it, as returned
 * by DatabaseService.UserConnection. Both RunInTransaction overloads hand the stored connection to
 * the action and run it through the stored transactionable, so callers never pass a connection
 * themselves.
 */
namespace AlsaNix.Core.Services.Database
{
    public sealed class DbConnection
    {
        public long StaffId { get; }
        public Prinonor.Common.Sqlite.Database.SQLiteAsyncConnectionExt Connection { get; }
        public Prinonor.EntityModel.Sqlite.Transactional.SqliteTransactionable Transactionable { get; }

        public DbConnection(long staffId, Prinonor.Common.Sqlite.Database.SQLiteAsyncConnectionExt connection, Prinonor.EntityModel.Sqlite.Transactional.SqliteTransactionable userTransactionable)
        {
            StaffId = staffId;
            Connection = connection;
            Transactionable = userTransactionable;
        }

        public System.Threading.Tasks.Task RunInTransaction(System.Func<Prinonor.Common.Sqlite.Database.SQLiteAsyncConnectionExt, System.Threading.Tasks.Task> action)
        {
            return Prinonor.EntityModel.Sqlite.Transactional.TransactionableExtension.RunInTransaction(Transactionable, () => action.Invoke(Connection));
        }

        /// <summary>
        /// Works like the overload above, but passes the action's result back to the caller.
        /// </summary>
        public System.Threading.Tasks.Task<T> RunInTransaction<T>(System.Func<Prinonor.Common.Sqlite.Database.SQLiteAsyncConnectionExt, System.Threading.Tasks.Task<T>> action)
        {
            return Prinonor.EntityModel.Sqlite.Transactional.TransactionableExtension.RunInTransaction(Transactionable, () => action.Invoke(Connection));
        }
    }
}
