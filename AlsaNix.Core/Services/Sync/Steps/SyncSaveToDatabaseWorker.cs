/*
 * Applies a downloaded list of transfer entities to SQLite, routing each one by its transfer code:
 * items whose Codtr equals the deletion code go to a streamed delete, and every other item goes to
 * a streamed insert-or-replace. All items are pushed first in list order. Then the delete stream
 * is flushed, then the insert stream, and a three-step progress advances after each phase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite.Utils.Batch;
using Prinonor.ContentModel.Progress;
using AlsaNix.Core.Models.Database;
using AlsaNix.Core.Models.Database.User.Questionnaire;

namespace AlsaNix.Core.Services.Sync.Steps
{
    public class SyncSaveToDatabaseWorker<T, TId> : ISyncSaveToDatabaseWorker where T : ITransferEntity<TId>
    {
        private readonly List<T> _data;
        private readonly string _deletionCode;
        private readonly SyncParameter _syncParameter;

        public SyncSaveToDatabaseWorker(SyncParameter syncParameter, List<T> data, string deletionCode)
        {
            _syncParameter = syncParameter.NotNull();
            _data = data.NotNull();
            _deletionCode = deletionCode.NotNull();
        }

        public async Task Execute(CancellationToken ct, IProgress<ProgressState> progress)
        {
            var steps = new SteppedProgress(3, progress);
            steps.Start();

            var deleteCommand = CreateDeleteCommand();

            var insertCommand =
                new SqlStreamedInsert<T>(_syncParameter.Connection, InsertType.InsertOrReplace, 999);

            foreach (var item in _data)
            {
                // The comparison is ordinal string equality, so a code that differs only in case
                // is treated as an insert.
                IStreamedSqlOperation<T> op = item.Codtr == _deletionCode ? deleteCommand : insertCommand;
                await op.Push(item).AnyContext();
            }

            steps.Next();
            await deleteCommand.Flush().AnyContext();

            steps.Next();
            await insertCommand.Flush().AnyContext();
            steps.Next();

        }
        
        private IStreamedSqlOperation<T> CreateDeleteCommand()
        {
            // A table mapped with two or more primary-key columns needs the composite-key delete;
            // a single key column uses the plain delete.
            if (_syncParameter.Connection.GetMapping<T>().Columns.Count(c => c.IsPK) > 1)
            {
                return new SqlStreamedDeleteCompositePrimaryKey<T>(_syncParameter.Connection, 999);
            }
            return new SqlStreamedDelete<T>(_syncParameter.Connection, 999);
        }
    }
}
