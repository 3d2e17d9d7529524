/*
 * Shared state handed through every step of the sync chain. The constructor fixes the staff
 * member, database connection, HTTP client, settings and progress. The steps fill in the
 * downloaded payload, the save workers and the finished flag as the chain advances.
 */
using System.Collections.Generic;
using Prinonor.Common.Net.Http;
using Prinonor.Common.Sqlite.Database;
using AlsaNix.Core.Models.Network;
using AlsaNix.Core.Services.Settings;
using AlsaNix.Core.Services.Sync.Steps;

namespace AlsaNix.Core.Services.Sync
{
    public class SyncParameter
    {
        public SyncParameter(ActiveStaff staff,
            SQLiteAsyncConnectionExt connection,
            JsonHttpClient httpClient,
            ISyncSettings syncSettings,
            SyncProgress progress, 
            IAppSettingsService appSettingsService)
        {
            Staff = staff;
            Connection = connection;
            HttpClient = httpClient;
            SyncSettings = syncSettings;
            SyncProgress = progress;
            AppSettingsService = appSettingsService;
        }

        public ActiveStaff Staff { get; }
        public SQLiteAsyncConnectionExt Connection { get; }
        public JsonHttpClient HttpClient { get; }
        public ISyncSettings SyncSettings { get; }

        public SyncProgress SyncProgress { get; }

        /// <summary>
        /// Set by the download step, read by the prepare and confirmation steps, and set back to
        /// null by the confirmation step.
        /// </summary>
        public SyncDownload Downloaded { get; set; }
        public List<ISyncSaveToDatabaseWorker> DownloadTasks { get; set; }
        public IAppSettingsService AppSettingsService { get; }
        /// <summary>
        /// Set to true by the download step. The confirmation step acknowledges the sync only when
        /// this is true.
        /// </summary>
        public bool SyncFinished { get; internal set; }

    }
}
