/*
 * Runs the answer id synchronization asynchronously, with no parameters and no result.
 */
using System.Threading.Tasks;

namespace AlsaNix.Core.Services.Sync.IdSync
{
	public interface IAnswerIdSyncService
	{
		Task SyncId();
	}
}
