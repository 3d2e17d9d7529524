/*
 * Lets only one transaction at a time run on a connection. Each begin waits for a per-instance
 * async lock and passes the held lock to the new transaction, which releases it on commit or
 * rollback.
 */
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common.Sqlite.Database;
using Prinonor.EntityModel.SQLite;
using Prinonor.EntityModel.Transactional;
using Nito.AsyncEx;

namespace Prinonor.EntityModel.Sqlite.Transactional
{
    public class SqliteTransactionable : SqliteConnectionHolder, ITransactionable
    {
        /// <summary>
        /// Held from BeginTransactionAsync until the returned transaction completes.
        /// </summary>
        private readonly AsyncLock _lock = new AsyncLock();

        public SqliteTransactionable(SQLiteAsyncConnectionExt connection) : base(connection)
        {
        }

        public async Task<ITransaction> BeginTransactionAsync(CancellationToken cancellationToken)
        {
            var transactionLock = await _lock.LockAsync(cancellationToken)
                .ConfigureAwait(false);

            // Cancellation can arrive right after the lock is acquired; the lock must be released
            // here, since no transaction will own it.
            if (cancellationToken.IsCancellationRequested)
            {
                transactionLock.Dispose();
                cancellationToken.ThrowIfCancellationRequested();
            }

            // Ownership of the lock passes to the transaction, which also releases it if the
            // transaction fails to begin.
            return new SqliteTransaction(LockingConnection, transactionLock);
        }
    }
}
