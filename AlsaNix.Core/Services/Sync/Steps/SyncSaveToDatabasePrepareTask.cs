/*
 * Turns the downloaded payload into a list of save workers and places it on
 * SyncParameter.DownloadTasks for the next chain step to run. Each worker handles one entity
 * collection that has data. Patients, personal, forms and contact persons are normal transfer
 * entities and get the normal deletion code. Questions and answers get an empty deletion code.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.ContentModel.Progress;
using Prinonor.ContentModel.Threading;
using AlsaNix.Core.Models.Database;
using AlsaNix.Core.Models.Database.User.Questionnaire;
using AlsaNix.Core.Models.Network;

namespace AlsaNix.Core.Services.Sync.Steps
{
    internal class SyncSaveToDatabasePrepareTask : TaskFunction<SyncParameter, SyncParameter>
    {
        protected override Task<SyncParameter> Execute(SyncParameter parameter, CancellationToken ct, IProgress<ProgressState> progress)
        {
            parameter.SyncProgress.UpdateProgressText("sync_message_saving");

            SyncDownload download = parameter.Downloaded;
            List<ISyncSaveToDatabaseWorker> tasks = new List<ISyncSaveToDatabaseWorker>();

            // Workers are appended in this fixed order. A collection that is null or empty adds no
            // worker, so the list can end up empty.
            CreateNormalTask<Models.Database.Patient>(tasks, parameter, download.Patients);
            CreateNormalTask<Personal>(tasks, parameter, download.Personal);
            CreateNormalTask<Form>(tasks, parameter, download.Forms);
            CreateNormalTask<ContactPerson>(tasks, parameter, download.ContactPersons);
            CreateQuestionnaireTask<Question, long>(tasks, parameter, download.Questions);
            CreateQuestionnaireTask<Answer, long>(tasks, parameter, download.Answers);

            parameter.DownloadTasks = tasks;

            return Task.FromResult(parameter);
        }

        /// <summary>
        /// Shared by both helpers. The deletion code is passed to the worker unchanged along with
        /// the collection.
        /// </summary>
        private void CreateTask<T, TId>(List<ISyncSaveToDatabaseWorker> tasks,
            SyncParameter parameter,
            List<T> data,
            string deletionCode) where T : ITransferEntity<TId>
        {
            if (data == null || data.Count == 0)
            {
                return;
            }

            tasks.Add(new SyncSaveToDatabaseWorker<T, TId>(parameter, data, deletionCode));
        }

        private void CreateNormalTask<T>(List<ISyncSaveToDatabaseWorker> tasks,
            SyncParameter parameter,
            List<T> data) where T : TransferEntity
        {
            CreateTask<T, long>(tasks, parameter, data, TransferCode.Normal.Delete);
        }

        private void CreateQuestionnaireTask<T, TId>(List<ISyncSaveToDatabaseWorker> tasks,
            SyncParameter parameter,
            List<T> data) where T : ITransferEntity<TId>
        {
            // Questionnaire entities get string.Empty as their deletion code, unlike the normal
            // entities, which get TransferCode.Normal.Delete.
            CreateTask<T, TId>(tasks, parameter, data, string.Empty);
        }
    }
}
