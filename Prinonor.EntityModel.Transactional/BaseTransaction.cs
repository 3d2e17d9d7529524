/*
 * Guards a transaction so that at most one of Commit, Rollback or Dispose runs a completion step.
 * Each call claims a completed flag under a lock, then calls the subclass's DoCommit or DoRollback
 * outside it. Commit or Rollback after completion throws TransactionCompletedException, while
 * Dispose after completion does nothing.
 */
namespace Prinonor.EntityModel.Transactional
{
    public abstract class BaseTransaction : ITransaction
    {
        private readonly object _lock = new object();
        private bool _completed;
        private TransactionDisposeBehaviour _behaviour = TransactionDisposeBehaviour.Rollback;

        public TransactionDisposeBehaviour Behaviour => _behaviour;

        protected abstract void DoCommit();
        protected abstract void DoRollback();

        public void Commit()
        {
            lock (_lock)
            {
                EnsureNotCompleted();

                // The flag is set before DoCommit runs, so a DoCommit that throws still leaves the
                // transaction completed.
                _completed = true;
            }

            DoCommit();
        }

        public void Rollback()
        {
            lock (_lock)
            {
                EnsureNotCompleted();

                _completed = true;
            }

            DoRollback();
        }
        
        public void Dispose()
        {
            var behaviour = TransactionDisposeBehaviour.Commit;

            lock (_lock)
            {
                behaviour = Behaviour;

                if (_completed)
                    return;

                _completed = true;
            }

            // When nothing completed it earlier, Dispose follows Behaviour, which defaults to
            // Rollback.
            if (behaviour == TransactionDisposeBehaviour.Commit)
                DoCommit();
            else
                DoRollback();
        }

        private void EnsureNotCompleted()
        {
            if (_completed)
                throw new TransactionCompletedException($"This {GetType().Name} has already been completed");
        }
    }
}
