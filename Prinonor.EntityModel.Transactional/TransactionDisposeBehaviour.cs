/*
 * Selects what BaseTransaction.Dispose does to a transaction left uncompleted.
 */
namespace Prinonor.EntityModel.Transactional
{
    public enum TransactionDisposeBehaviour
    {
        Commit,
        Rollback
    }
}
