/*
 * Runs a data sync for the current staff member, one at a time. RequestSynchronization either
 * returns the progress of the sync already running or starts a new run in the background. A run
 * executes the upload, download, prepare, save and confirmation steps inside a transaction on the
 * staff member's connection, then syncs answer ids. Started and finished messages go out through
 * the messenger. The finished message and the clearing of the active run happen whatever the
 * outcome.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.Common.Debugging;
using Prinonor.Common.Extensions;
using Prinonor.Common.Net.Http;
using Prinonor.Common.Types.DeviceInfo;
using Prinonor.ContentModel.Progress;
using Prinonor.ContentModel.Threading;
using MvvmCross.Plugin.Messenger;
using AlsaNix.Core.Services.Settings;
using AlsaNix.Core.Services.Staff;
using AlsaNix.Core.Services.Sync.IdSync;
using AlsaNix.Core.Services.Sync.Steps;

namespace AlsaNix.Core.Services.Sync
{
    public class SyncService : ISyncService
    {
        private readonly IAnswerIdSyncService _answerIdSyncService;
        private readonly JsonHttpClient _client;
        private readonly ISyncSettings _syncSettings;
        private readonly IStaffService _staffService;
        private readonly ICompanyRegistrationService _companyRegistrationService;
        private readonly IAppSettingsService _appSettingsService;
        private readonly IMvxMessenger _messenger;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly TaskChain<SyncParameter, SyncParameter> _syncChain;
        /// <summary>
        /// Progress of the running sync, or null when none runs. It is checked and set under
        /// _activeSyncLock.
        /// </summary>
        private SyncProgress _activeSync;
        private readonly object _activeSyncLock = new object();

        public SyncService(ISyncSettings syncSettings,
            IStaffService staffService,
            ICompanyRegistrationService companyRegistrationService,
            IAppSettingsService appSettingsService,
            IMvxMessenger messenger,
            ITallevioHttpProvider httpProvider,
            IDeviceInfoProvider deviceInfoProvider,
            IAnswerIdSyncService answerIdSyncService)
        {
            _answerIdSyncService = answerIdSyncService;
            _client = httpProvider.GetClient();
            _syncSettings = syncSettings.NotNull();
            _staffService = staffService.NotNull();
            _companyRegistrationService = companyRegistrationService.NotNull();
            _messenger = messenger.NotNull();
            _deviceInfoProvider = deviceInfoProvider.NotNull();
            _appSettingsService = appSettingsService.NotNull();

            _syncChain = CreateSyncChain();
        }

        private TaskChain<SyncParameter, SyncParameter> CreateSyncChain()
        {
            // Steps run in this order, each receiving the SyncParameter the previous one returned.
            return TaskChainHelper

                .Of(new SyncUploadTask(_companyRegistrationService),
                    new SyncDownloadTask(_companyRegistrationService),
                    new SyncSaveToDatabasePrepareTask(),
                    new TaskListVisitor<SyncParameter, ISyncSaveToDatabaseWorker>
                    (
                        parameter => parameter.DownloadTasks,
                        new SyncSaveToDatabaseTask(),
                        2), // Max degree of parallelism
                    new SyncConfirmationTask(_companyRegistrationService));
        }

        public SyncProgress RequestSynchronization()
        {
            SyncProgress syncProgress;

            lock (_activeSyncLock)
            {
                // A request made while a sync runs gets the same SyncProgress instead of starting
                // another run.
                if (_activeSync != null)
                {
                    return _activeSync;
                }

                syncProgress = new SyncProgress();

                _activeSync = syncProgress;
            }

            // Started without awaiting and outside the lock, so the caller gets the progress
            // object at once and follows the run through it.
            RunSynchronizationInternal(syncProgress).FireAndForget();

            return syncProgress;
        }

        private async Task RunSynchronizationInternal(SyncProgress progress)
        {
            try
            {
                ActiveStaff staff = await _staffService.GetCurrentUser();

                // Every step reaches this connection through SyncParameter, so the chain's
                // database work happens within this one transaction call.
                await staff.Connection.RunInTransaction(async connection =>
                {
                    SyncParameter parameter = CreateSyncParameter(staff, connection, progress);
                    ImmediateProgress<ProgressState> immediateProgress =
                        new ImmediateProgress<ProgressState>(progress.UpdateProgress);

                    // Can be used in the application (use Mvx.Resolve(out IMvxMessenger mvxMessenger)
                    _messenger.Publish(new SyncStartedEvent(this, progress));
                    // The chain runs under the progress object's token, so calling Cancel or Fail
                    // on that object cancels the steps.
                    await _syncChain.Run(parameter, progress.CancellationToken, immediateProgress);
                });

                // Reached only when the transaction call completed without throwing.
                await _answerIdSyncService.SyncId();
            }
            catch (Exception e) when (e is ApiException apiException)
            {
                // The failure is recorded before the response body is logged, so a body that cannot
                // be read still leaves the sync failed.
                progress.Fail(e);
                await OnApiException(apiException);
            }
            catch (Exception e)
            {
                progress.Fail(e);
            }
            finally
            {
                // Cleared before the finished message is published, so a request made from then on
                // starts a fresh run.
                _activeSync = null;
                _messenger.Publish(new SyncFinishedEvent(this, progress));
            }
        }

        private async Task OnApiException(ApiException apiException)
        {
            // Logs the status code first, then the raw response body of the failed call.
            Logger.Warning($"ApiException with status code: {apiException.Response.StatusCode}");
            Logger.Warning(await apiException.Response.Content.ReadAsStringAsync());
        }

        private SyncParameter CreateSyncParameter(
            ActiveStaff staff,
            Prinonor.Common.Sqlite.Database.SQLiteAsyncConnectionExt connection,
            SyncProgress progress)
        {
            return new SyncParameter(staff, connection, _client, _syncSettings, progress, _appSettingsService);
        }
    }
}
