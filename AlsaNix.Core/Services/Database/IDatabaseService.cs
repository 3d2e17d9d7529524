/*
 * Gives access to one main connection with transaction helpers, and to user connections that are
 * opened and closed per staff id.
 */
using System.Threading.Tasks;
using Prinonor.Common.Sqlite.Database;

namespace AlsaNix.Core.Services.Database
{
	public interface IDatabaseService
	{
		Task<SQLiteAsyncConnectionExt> MainConnection();
		Task RunInMainTransaction(System.Func<SQLiteAsyncConnectionExt, Task> action);
		Task<T> RunInMainTransaction<T>(System.Func<SQLiteAsyncConnectionExt, Task<T>> action);

		Task<DbConnection> UserConnection(long staffId);
		Task CloseUserConnection(long staffId);
	}
}
