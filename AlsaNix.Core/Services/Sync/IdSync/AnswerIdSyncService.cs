/*
 * Copies the highest answer id reported by the questionnaire service into app settings as the last
 * counter value.
 */
using System.Threading.Tasks;
using Prinonor.Common;
using AlsaNix.Core.Services.Questionnaire;
using AlsaNix.Core.Services.Settings;

namespace AlsaNix.Core.Services.Sync.IdSync
{
    public class AnswerIdSyncService : IAnswerIdSyncService
    {
        
        private readonly IAppSettingsService _appSettingsService;
        private readonly IQuestionnaireService _questionnaireService;

        public AnswerIdSyncService(IAppSettingsService appSettingsService, IQuestionnaireService questionnaireService)
        {
            _appSettingsService = appSettingsService.NotNull();
            _questionnaireService = questionnaireService.NotNull();
        }

        public async Task SyncId()
        {
            // The maximum is read first and passed straight through with no adjustment, so the
            // stored counter equals whatever GetMaxAnswerId returns.
            var maxAbklaerungsCounter = await _questionnaireService.GetMaxAnswerId();
            await _appSettingsService.SetLastAbklaerungsCounter(maxAbklaerungsCounter);
        }
    }
}
