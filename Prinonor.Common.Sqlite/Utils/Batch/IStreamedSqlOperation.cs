/*
 * Items are pushed one at a time, and Flush is a separate asynchronous step.
 */
using System.Threading.Tasks;

namespace Prinonor.Common.Sqlite.Utils.Batch
{
    public interface IStreamedSqlOperation<in T>
    {
        Task Push(T item);

        Task Flush();
    }
}
