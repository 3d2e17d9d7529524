/*
 * A single query run against a given connection that returns its result asynchronously, with
 * optional cancellation.
 */
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite.Database;

namespace AlsaNix.Core.Services
{
	public interface IQuery<T>
	{
		Task<T> Execute(SQLiteAsyncConnectionExt connection, CancellationToken ct = default(CancellationToken));
	}
}
