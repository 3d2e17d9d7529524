/*
 * Last step of the sync chain. When the download step has marked the sync as finished, it reports
 * completion to the backend with an empty PUT that carries the acknowledgement token from the
 * downloaded payload. It then drops the payload from the shared SyncParameter. The backend URL
 * comes from the locally stored backend record.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.ContentModel.Progress;
using Prinonor.ContentModel.Threading;

namespace AlsaNix.Core.Services.Sync.Steps
{
    internal class SyncConfirmationTask : TaskFunction<SyncParameter, SyncParameter>
    {
        private const string SyncUrl = "sync";
        private readonly ICompanyRegistrationService _companyRegistrationService;

        public SyncConfirmationTask(ICompanyRegistrationService companyRegistrationService)
        {
            _companyRegistrationService = companyRegistrationService;
        }

        protected override async Task<SyncParameter> Execute(SyncParameter parameter,
            CancellationToken ct,
            IProgress<ProgressState> progress)
        { 
            parameter.SyncProgress.UpdateProgressText("message_loading_title");

            // The download step sets this flag after its download returns, so a run that never
            // reached that point sends no acknowledgement.
            if (parameter.SyncFinished)
            {
                await SendSyncFinished(parameter.HttpClient, parameter.Downloaded.CompletnessAcknowledgementToken);
            }

            parameter.SyncProgress.UpdateProgressText("message_done");
            // Cleared only after the token has been read from it, so the parameter no longer holds
            // the downloaded data once the chain ends.
            parameter.Downloaded = null;
            return parameter;
        }

        private async Task SendSyncFinished(Prinonor.Common.Net.Http.JsonHttpClient client, string completnessAcknowledgementToken)
        {
            await client.Put(await GetSyncFinishedUrl(completnessAcknowledgementToken), "");
        }
        
        private async Task<string> GetSyncFinishedUrl(string completnessAcknowledgementToken)
        {
            var backend = await _companyRegistrationService.GetLocalBackend();
            // For token "abc" this gives "{Url}?{segment}sync&token=abc".
            return $"{backend.Url}?{ServiceConstants.BackendUrlSegment}{SyncUrl}&token={completnessAcknowledgementToken}";
        }
    }
}
