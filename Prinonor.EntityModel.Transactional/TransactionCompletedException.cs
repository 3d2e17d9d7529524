/*
 * Thrown by BaseTransaction when Commit or Rollback follows an earlier completion.
 */
namespace Prinonor.EntityModel.Transactional
{
    public class TransactionCompletedException : TransactionException
    {
        public TransactionCompletedException(string message) :
            base(message)
        {
        }
    }
}
