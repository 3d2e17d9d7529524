/*
 * Asynchronous app settings. Log retention and network timeout are read as TimeSpan but set as
 * int. It also holds full-sync and first-start flags and a counter, and cleans up logs.
 */
using System;
using System.Threading.Tasks;

namespace AlsaNix.Core.Services.Settings
{
	public interface IAppSettingsService
	{
		Task<TimeSpan> LogRetainTimespan();
		Task SetLogRetainTimespan(int timespan);

		Task<TimeSpan> NetworkTimeout();
		Task SetNetworkTimeout(int timout);

		Task<bool> RequireFullSync();
		Task SetRequireFullSync(bool requireFullSync);

		Task<long> GetAbklaerungsIdCounter();
		Task SetLastAbklaerungsCounter(long count);

		Task<bool> IsFirstAppStart();
		Task SetIsFirstAppStart(bool isFirstAppStart);

		Task CleanupLogs();
	}
}
