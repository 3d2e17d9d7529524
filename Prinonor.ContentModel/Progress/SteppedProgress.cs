/*
 * Reports a fixed number of steps to an IProgress sink. Start reports step 0, each Next advances
 * one step and reports it, and SubProgress reports the current step with a nested state for the
 * work inside it.
 */
using System;
using Prinonor.Common;

namespace Prinonor.ContentModel.Progress
{
    public class SteppedProgress
    {
        private readonly int _totalSteps;
        private readonly IProgress<ProgressState> _progress;
        private int _step;

        public SteppedProgress(int totalSteps, IProgress<ProgressState> progress)
        {
            SimpleContracts.Requires(totalSteps > 0, null);
            _totalSteps = totalSteps;
            _progress = SimpleContracts.NotNull(progress);
        }

        public void Start() => _progress.Report(new ProgressState(0, _totalSteps));

        public void Next()
        {
            // A count above totalSteps is rejected, so reports never pass the total.
            SimpleContracts.Requires(_step < _totalSteps, "Next called too often!");
            _step++;
            _progress.Report(new ProgressState(_step, _totalSteps));
        }

        public void SubProgress(ProgressState subProgress) => _progress.Report(new ProgressState(_step, _totalSteps, subProgress));
    }
}
