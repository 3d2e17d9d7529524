/*
 * Runs the upload step of a sync. It puts the staff access token on the shared HTTP client, loads
 * answers and contact persons marked complete and ready to sync, and posts them together as one
 * SyncUpload to the backend's sync route. It then deletes the sent rows from the local database
 * and returns the same parameter object for the following step. Local deletion comes only after
 * the post completes, so if loading or posting throws, no rows are removed.
 */
using Prinonor.Common.Sqlite.Database;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using Prinonor.ContentModel.Progress;
using Prinonor.ContentModel.Threading;
using Prinonor.Common.Extensions;

using AlsaNix.Core.Extensions;
using AlsaNix.Core.Models.Database.User.Questionnaire;
using AlsaNix.Core.Models.Network;
using AlsaNix.Core.Models.Database;
using System.Linq;
using Prinonor.Common.Sqlite.Utils.Batch;
using Prinonor.Common.Debugging;
using Prinonor.Common.Net.Http;

namespace AlsaNix.Core.Services.Sync.Steps
{
    internal class SyncUploadTask : TaskFunction<SyncParameter, SyncParameter>
    {
        private readonly ICompanyRegistrationService _companyRegistrationService;
        /// <summary>
        /// Relative route appended after the backend segment to form the upload address.
        /// </summary>
        private const string SyncUrl = "sync";
        public SyncUploadTask(ICompanyRegistrationService companyRegistrationService)
        {
            _companyRegistrationService = companyRegistrationService;
        }

        protected override async Task<SyncParameter> Execute(SyncParameter parameter, CancellationToken ct, IProgress<ProgressState> progress)
        {
            parameter.SyncProgress.UpdateProgressText("sync_message_upload");

            var activeStaff = parameter.Staff;
            // The header must be set before SendData posts; Staff is dereferenced directly, so a
            // null staff fails here.
            parameter.HttpClient.AddAuthHeader(activeStaff.AccessToken);

            var steps = new SteppedProgress(2, progress);
            steps.Start();

            SyncUpload toSend;
            using (new StopwatchUtils("Upload - Load data from database"))
            {
                toSend = await GetDataToSend(parameter).AnyContext();
            }
            steps.Next();

            using (new StopwatchUtils("Upload - Send data to server"))
            {
                await SendData(parameter, toSend).AnyContext();
            }
            steps.Next();

            // Only rows held in toSend are deleted, so rows marked ready after loading stay for
            // the next run.
            await Delete(parameter.Connection, toSend).AnyContext();



            return parameter;
        }
        
        private async Task Delete(SQLiteAsyncConnectionExt conn, SyncUpload toSend)
        {
            if (toSend.isEmpty()) return;

            // Rows are removed with one awaited DeleteAsync call at a time, answers before contact
            // persons.
            foreach (var answer in toSend.Answers)
            {
                await conn.DeleteAsync(answer);
            }

            foreach (var contactPerson in toSend.ContactPerson)
            {
                await conn.DeleteAsync(contactPerson);
            }
        }


        /// <summary>
        /// Pushes each item in order and then flushes, so items still buffered in the streamer are
        /// written before the task completes.
        /// </summary>
        public static async Task PushAll<T>(IStreamedSqlOperation<T> streamer, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                await streamer.Push(item).AnyContext();
            }
            await streamer.Flush().AnyContext();
        }


        private async Task<SyncUpload> GetDataToSend(SyncParameter parameter)
        {
            // Answers are loaded before contact persons, one query after the other on the same
            // connection.
            return new SyncUpload
            {
                Answers = await LoadQuestionnaireData(parameter.Connection).AnyContext(),
                ContactPerson = await LoadContactData(parameter.Connection).AnyContext()
            };
        }

        private Task<List<Answer>> LoadQuestionnaireData(SQLiteAsyncConnectionExt connection)
        {
            return connection.Table<Answer>()
                .Where(answer => answer.Codtr == TransferCode.Questionnaire.CompleteAndReadyToSync)
                .ToListAsync();
        }

        private Task<List<ContactPerson>> LoadContactData(SQLiteAsyncConnectionExt connection)
        {
            // Contacts match the normal ready code, unlike answers, which match the
            // questionnaire-specific one.
            return connection.Table<ContactPerson>()
                .Where(contactPerson => contactPerson.Codtr == TransferCode.Normal.CompleteAndReadyToSync)
                .ToListAsync();
        }

        private async Task SendData(SyncParameter parameter, SyncUpload toSend)
        {
            // With nothing to send, no request is made and the backend is not looked up.
            if (toSend.isEmpty())
            {
                return;
            }
            var client = parameter.HttpClient;

            string url = await GetUrlToSendDataTo().AnyContext();
            await client.Post(url, toSend).AnyContext();
        }

        private async Task<string> GetUrlToSendDataTo()
        {
            // The backend is fetched from the registration service on every call rather than
            // cached here.
            var backend = await _companyRegistrationService.GetLocalBackend().AnyContext();

            // The route is placed after "?" in the backend URL, as in
            // "<backend>?ALSANIXMobile/1_0/sync".
            return $"{backend.Url}?{ServiceConstants.BackendUrlSegment}{SyncUrl}";
        }


        private async Task DeleteFromDatabase<T> (SQLiteAsyncConnectionExt conn, List<T> itemsToDelete)
            where T : ITransferEntity, new()
        {
            await new SqlStreamedDeleteCompositePrimaryKey<T>(conn, 999).PushAll(itemsToDelete).ConfigureAwait(false);
        }

        static string CreateQuery(string whereInString, SQLite.TableMapping mapping)
        {
            return
$@"
DELETE FROM {mapping.TableName} 
WHERE Patientennummer IN ({whereInString})
";
        }
    }
}
