using System;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.Common.Extensions;
using Prinonor.EntityModel.Transactional;
using JetBrains.Annotations;

namespace Prinonor.EntityModel.Sqlite.Transactional
{
    /// <summary>
    /// Runs work inside a transaction: commit when it succeeds, roll back when it throws.
    /// </summary>
    public static class TransactionableExtension
    {
        public static async Task RunInTransaction(this ITransactionable transactionable,
            [NotNull] Func<Task> action,
            CancellationToken ct = default(CancellationToken))
        {
            action.RequiresNotNull("No Action to Executed!");

            var tx = await transactionable.BeginTransactionAsync(ct).AnyContext();
            try
            {
                // Cancellation or any exception from the action goes to the catch, so the
                // transaction is rolled back and the exception rethrown unchanged.
                await action().AnyContext();
                tx.Commit();
            }
            catch
            {
                // Disposing rolls back and releases the transaction turn; skipping it would block every
                // later transaction on this instance. After a failed commit the transaction is already
                // completed, so it does nothing and the commit error is rethrown.
                tx.Dispose();
                throw;
            }
        }

        public static async Task<T> RunInTransaction<T>(this ITransactionable transactionable,
            [NotNull] Func<Task<T>> action,
            CancellationToken ct = default(CancellationToken))
        {
            action.RequiresNotNull("No Action to Executed!");

            var tx = await transactionable.BeginTransactionAsync(ct).AnyContext();
            try
            {
                // The result is returned only after the commit succeeds.
                var result = await action().AnyContext();
                tx.Commit();

                return result;
            }
            catch
            {
                tx.Dispose();
                throw;
            }
        }
    }
}
