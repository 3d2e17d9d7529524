/*
 * Download step of the sync chain. It authorises the HTTP client carried in SyncParameter with the
 * current staff member's access token and decides between an incremental and a full sync. It then
 * fetches the SyncDownload payload from the locally stored backend and stores it on the parameter
 * for the save steps. It also sets SyncFinished so the confirmation step will acknowledge the run.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common.Debugging;
using Prinonor.Common.Extensions;
using Prinonor.Common.Net.Http;
using Prinonor.ContentModel.Progress;
using Prinonor.ContentModel.Threading;
using AlsaNix.Core.Extensions;
using AlsaNix.Core.Models.Network;

namespace AlsaNix.Core.Services.Sync.Steps
{
    internal class SyncDownloadTask : TaskFunction<SyncParameter, SyncParameter>
    {
        private const string SyncUrl = "sync";
        private readonly ICompanyRegistrationService _companyRegistrationService;

        public SyncDownloadTask(ICompanyRegistrationService companyRegistrationService)
        {
            _companyRegistrationService = companyRegistrationService;
        }

        protected override async Task<SyncParameter> Execute(SyncParameter parameter,
            CancellationToken ct,
            IProgress<ProgressState> progress)
        {
            using (new StopwatchUtils("Download - Sync"))
            {
                ActiveStaff staff = parameter.Staff;

                // Applied to the client held by SyncParameter, the same instance the confirmation
                // step later uses for its request.
                parameter.HttpClient.AddAuthHeader(staff.AccessToken);

                bool fullSync = await parameter.AppSettingsService.RequireFullSync();
                var isFirstStart = await parameter.AppSettingsService.IsFirstAppStart();
                // A full sync is used when either the settings demand it or this is the app's
                // first start. For example, RequireFullSync false with IsFirstAppStart true still
                // gives a full sync.
                fullSync = fullSync || isFirstStart;
                parameter.SyncProgress.UpdateProgressText("sync_message_download");

                parameter.Downloaded = await DownloadData(parameter.HttpClient, fullSync);
                // The first-start flag is cleared only once the download has succeeded, so a failed
                // first download is asked for in full again.
                parameter.AppSettingsService.SetIsFirstAppStart(false).FireAndForget();
                // Tells the confirmation step to acknowledge this download to the backend.
                parameter.SyncFinished = true;

                return parameter;
            }
        }

        private async Task<Models.Network.SyncDownload> DownloadData(Prinonor.Common.Net.Http.JsonHttpClient client, bool fullSync)
        {
            return await client.GetParsed<Models.Network.SyncDownload>(
                await GetSyncUrl(fullSync));
        }

        private Task<string> GetSyncUrl(bool fullSync)
        {
            // The full sync differs only by the trailing "&full" flag on the same sync URL.
            return fullSync ? GetFullSyncQueryUrl() : GetSyncQueryUrl();
        }

        private async Task<string> GetSyncQueryUrl()
        {
            var backend = await _companyRegistrationService.GetLocalBackend();
            return $"{backend.Url}?{ServiceConstants.BackendUrlSegment}{SyncUrl}";
        }

        private async Task<string> GetFullSyncQueryUrl()
        {
            var backend = await _companyRegistrationService.GetLocalBackend();
            return $"{backend.Url}?{ServiceConstants.BackendUrlSegment}{SyncUrl}&full";
        }
    }
}
