/*
 * Runs one SQLite transaction on a shared connection while holding a transaction turn handed in by
 * the caller. The transaction begins in the constructor, and both commit and rollback give the
 * turn back once they finish.
 */
using System;
using Prinonor.Common;
using Prinonor.EntityModel.Transactional;
using JetBrains.Annotations;
using SQLite;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;

namespace Prinonor.EntityModel.Sqlite.Transactional
{
    public class SqliteTransaction : BaseTransaction
    {
        [NotNull] private readonly SQLiteConnectionWithLock _connection;

        [NotNull] private readonly IDisposable _transactionLock;

        public SqliteTransaction([NotNull] SQLiteConnectionWithLock connection, [NotNull] IDisposable transactionLock)
        {
            _connection = connection.NotNull();
            _transactionLock = transactionLock.NotNull();

            // The connection lock is held only around the single statement, not for the whole
            // transaction; the turn is what keeps transactions apart.
            using (connection.Lock())
            {
                try
                {
                    connection.BeginTransaction();
                }
                catch
                {
                    // No transaction began, so nothing would ever release its turn.
                    _transactionLock.Dispose();
                    throw;
                }
            }
        }

        protected override void DoCommit()
        {
            // The turn is released after the commit, even if Commit throws, so a waiting
            // transaction can begin.
            using (_transactionLock)
            {
                using (_connection.Lock())
                {
                    _connection.Commit();
                }
            }
        }

        protected override void DoRollback()
        {
            // Like commit, the rollback releases the turn whether or not Rollback succeeds.
            using (_transactionLock)
            {
                using (_connection.Lock())
                {
                    _connection.Rollback();
                }
            }
        }
    }
}
