/*
 * Implemented by types that can start a transaction asynchronously, with optional cancellation.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Prinonor.EntityModel.Transactional
{
    public interface ITransactionable
    {
        Task<ITransaction> BeginTransactionAsync(CancellationToken cancellationToken = default(CancellationToken));
    }
}
