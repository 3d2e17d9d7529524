/*
 * Adapter that lets a single save worker run as a chain task. It runs the worker with the chain's
 * cancellation token and progress reporter, then returns the same worker instance.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.ContentModel.Progress;
using Prinonor.ContentModel.Threading;

namespace AlsaNix.Core.Services.Sync.Steps
{
    public class SyncSaveToDatabaseTask : TaskFunction<ISyncSaveToDatabaseWorker, ISyncSaveToDatabaseWorker>
    {
        protected override async Task<ISyncSaveToDatabaseWorker> Execute(ISyncSaveToDatabaseWorker parameter, CancellationToken ct, IProgress<ProgressState> progress)
        {
            await parameter.Execute(ct, progress);

            return parameter;
        }
    }
}
