/*
 * Base for async steps mapping a TIn to a TOut. The non-generic base lets chains keep differently
 * typed steps in one list. RunUnsafe casts the object input to TIn and boxes the result. Run
 * replaces a null progress with the no-op sink.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.ContentModel.Progress;

namespace Prinonor.ContentModel.Threading
{
    public abstract class TaskFunction<TIn,TOut> : TaskFunction
    {
        protected abstract Task<TOut> Execute(TIn parameter, CancellationToken ct, IProgress<ProgressState> progress);

        public Task<TOut> Run(TIn parameter, CancellationToken ct = default, IProgress<ProgressState> progress = null) => Execute(parameter, ct, progress ?? NoopProgress.Get);

        internal sealed override async Task<object> RunUnsafe(object parameter, CancellationToken ct, IProgress<ProgressState> progress) => await Run((TIn)parameter, ct, progress);
    }

    public abstract class TaskFunction
    {
        internal abstract Task<object> RunUnsafe(object parameter, CancellationToken ct, IProgress<ProgressState> progress);
    }
}
