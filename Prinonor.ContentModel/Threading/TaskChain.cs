/*
 * Composes typed async functions into a pipeline where each output feeds the next input. Add
 * returns a new chain over a copied list, so existing chains stay unchanged and TOut tracks the
 * last function added. Execute runs the functions in order through the untyped RunUnsafe. It
 * reports one step per function and passes each function's own progress up as sub-progress of the
 * current step.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.ContentModel.Progress;

namespace Prinonor.ContentModel.Threading
{
    public class TaskChain<TIn,TOut> : TaskFunction<TIn,TOut>
    {
        private readonly List<TaskFunction> _tasks;
        public TaskChain(TaskFunction<TIn,TOut> func)
        {
            SimpleContracts.RequiresNotNull(func, nameof(func));
            _tasks = new List<TaskFunction> {func};
        }

        private TaskChain(List<TaskFunction> tasks) => _tasks = tasks;

        public TaskChain<TIn,TNewOut> Add<TNewOut>(TaskFunction<TOut,TNewOut> func)
        {
            SimpleContracts.RequiresNotNull(func, nameof(func));
            return new TaskChain<TIn,TNewOut>(new List<TaskFunction>(_tasks) {func});
        }

        protected override async Task<TOut> Execute(TIn parameter, CancellationToken ct, IProgress<ProgressState> progress)
        {
            var steps = new SteppedProgress(_tasks.Count, progress);
            steps.Start();
            // Sub-progress from the running function is reported immediately with the current step
            // count.
            var subProgress = new ImmediateProgress<ProgressState>(steps.SubProgress);
            object param = parameter;
            foreach (var task in _tasks)
            {
                param = await task.RunUnsafe(param, ct, subProgress).ConfigureAwait(false);
                steps.Next();
            }
            // param holds the last function's output, whose type Add fixed as TOut.
            return (TOut) param;
        }
    }

    public static class TaskChainHelper
    {
        public static TaskChain<TIn, TOut> Of<TIn, TMid1, TMid2, TMid3, TMid4, TOut>(
            TaskFunction<TIn, TMid1> task1, TaskFunction<TMid1, TMid2> task2, TaskFunction<TMid2, TMid3> task3, TaskFunction<TMid3, TMid4> task4,
            TaskFunction<TMid4, TOut> task5)
        {
            // Each Add checks at compile time that the next input type matches the previous
            // output.
            return new TaskChain<TIn, TMid1>(task1)
                .Add(task2).Add(task3).Add(task4).Add(task5);
        }
    }
}
