/*
 * Applies a visitor to every element of a collection taken from the input, using a fixed number of
 * workers that read a bounded async queue, then returns the input itself. Each worker counts
 * finished items and keeps its current item's progress. Any change calls one shared updater, which
 * sums the counts and reports them with every worker's state as sub-progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.Common.Extensions;
using Prinonor.ContentModel.Progress;
using Nito.AsyncEx;

namespace Prinonor.ContentModel.Threading
{
    public class TaskListVisitor<TInOut,TListElement> : TaskFunction<TInOut,TInOut>
    {
        private readonly Func<TInOut, IReadOnlyCollection<TListElement>> _elementFunction;
        private readonly TaskFunction<TListElement, TListElement> _visitor;
        private readonly int _concurrency;

        public TaskListVisitor(
            Func<TInOut, IReadOnlyCollection<TListElement>> elementFunction,
            TaskFunction<TListElement, TListElement> visitor,
            int concurrency = 2)
        {
            SimpleContracts.Requires(concurrency > 0, "Need > 0 concurrency!");
            _elementFunction = SimpleContracts.NotNull(elementFunction);
            _visitor = SimpleContracts.NotNull(visitor);
            _concurrency = concurrency;
        }

        protected override async Task<TInOut> Execute(TInOut parameter, CancellationToken ct, IProgress<ProgressState> progress)
        {
            var listElements = _elementFunction(parameter);
            var total = listElements.Count;
            var workers = new Worker[_concurrency];
            // Capacity is three items per worker, so with concurrency 2 at most six wait and
            // AddAsync pauses when workers fall behind.
            var workCollection = new AsyncCollection<Work>(_concurrency * 3);
            var progressUpdater = CreateSubProgressUpdater(progress, workers, total);
            for (var i = 0; i < _concurrency; i++) workers[i] = new Worker(_visitor, progressUpdater, ct);
            progress.Report(new ProgressState(0, total));
            // Workers start before items are added, otherwise the bounded collection would block
            // adding forever. Once every worker has failed nothing takes items any more, so adding
            // ends there and the workers' error is thrown.
            var workerTasks = Task.WhenAll(workers.Select(w => w.Start(workCollection)));
            int index = 0;
            foreach (var listElement in listElements)
            {
                // The outer await yields whichever task finished first, and awaiting it rethrows a
                // cancelled add or a worker failure.
                await (await Task.WhenAny(workCollection.AddAsync(new Work(index++, listElement), ct), workerTasks).AnyContext()).AnyContext();
            }
            workCollection.CompleteAdding();
            await workerTasks.AnyContext();
            // Workers clear their item state after each item, so this report holds only counts;
            // ten of ten gives 1.0.
            progressUpdater();
            return parameter;
        }

        private Action CreateSubProgressUpdater(IProgress<ProgressState> progress, Worker[] workers, int totalSteps)
        {
            // With the no-op sink, snapshots are never built.
            if (progress is NoopProgress) return () => { };
            var subProgress = new ProgressState[_concurrency];
            return () =>
            {
                var completed = 0;
                for (var w = 0; w < _concurrency; w++)
                {
                    var state = workers[w].GetProgress();
                    completed += state.Completed;
                    subProgress[w] = state.StepState;
                }
                // Example: ten items, worker 0 has finished 3 and is halfway through another,
                // worker 1 has finished 4 and is idle: 7/10 + 0.5/10 = 0.75.
                progress.Report(new ProgressState(completed, totalSteps, new List<ProgressState>(subProgress)));
            };
        }

        private struct WorkState
        {
            public ProgressState StepState { get; }
            public int Completed { get; }

            public WorkState(int completed, ProgressState stepState)
            {
                Completed = completed;
                StepState = stepState;
            }
        }

        private class Worker
        {
            private readonly object _workLock = new object();
            private readonly TaskFunction<TListElement,TListElement> _func;
            private readonly Action _progressUpdater;
            private readonly CancellationToken _ct;
            private ProgressState _progressState;
            private int _completed;

            public Worker(TaskFunction<TListElement, TListElement> func, Action progressUpdater, CancellationToken ct)
            {
                _func = func;
                _progressUpdater = progressUpdater;
                _ct = ct;
            }

            internal async Task Start(AsyncCollection<Work> asyncCollection)
            {
                var progress = new ImmediateProgress<ProgressState>(SetProgress);
                // This loop ends once the queue is completed and empty; if another worker takes
                // the last item first, TakeAsync throws and the break ends this worker.
                for (; await asyncCollection.OutputAvailableAsync(_ct).AnyContext();)
                {
                    Work work;
                    try { work = await asyncCollection.TakeAsync(_ct).AnyContext(); }
                    catch (InvalidOperationException) { break; }
                    // A visitor exception faults this worker's Start, which the wait in Execute
                    // rethrows.
                    await _func.Run(work.Param, _ct, progress).AnyContext();
                    Interlocked.Increment(ref _completed);
                    // Null clears the finished item's sub-state, so it counts only through
                    // _completed.
                    SetProgress(null);
                }
            }

            private void SetProgress(ProgressState progressState)
            {
                // The updater runs outside this lock, because it takes every worker's lock in turn
                // through GetProgress.
                lock(_workLock) _progressState = progressState;
                _progressUpdater();
            }

            internal WorkState GetProgress()
            {
                lock (_workLock)
                {
                    return new WorkState(_completed, _progressState);
                }
            }
        }

        private class Work
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never), System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "NotAccessedField.Local")]
            private readonly int Index;

            public Work(int index, TListElement param)
            {
                Index = index;
                Param = param;
            }

            public TListElement Param { get; }
        }
    }
}
