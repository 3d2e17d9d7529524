/*
 * Immutable snapshot of an operation's position, a current step out of a total, optionally refined
 * by nested states for the step in progress. Progress combines both into one fraction.
 */
using System.Collections.Generic;
using System.Linq;
using Prinonor.Common.Extensions;

namespace Prinonor.ContentModel.Progress
{
    public class ProgressState
    {
        private readonly IReadOnlyList<ProgressState> _subProgress;

        public int TotalSteps { get; }
        public int CurrentStep { get; }

        public double Progress
        {
            get
            {
                var progress = (double)CurrentStep / TotalSteps;
                // Null entries are skipped, and each sub-state adds its own fraction divided by
                // TotalSteps. Example: step 1 of 4 with one sub-state at 0.5 gives 0.25 + 0.5 / 4
                // = 0.375.
                if(_subProgress != null) progress += _subProgress.Where(p => p != null).Sum(p => p.Progress) / TotalSteps;
                return progress.InRange(0.0, 1.0);
            }
        }

        public ProgressState(int currentStep, int totalSteps)
        {
            CurrentStep = currentStep;
            TotalSteps = totalSteps;
        }

        public ProgressState(int currentStep, int totalSteps, ProgressState subProgress)
        {
            CurrentStep = currentStep;
            TotalSteps = totalSteps;
            // A null subProgress still yields a one-entry list, and Progress skips that entry.
            _subProgress = new List<ProgressState>() { subProgress };
        }

        public ProgressState(int currentStep, int totalSteps, IReadOnlyList<ProgressState> subProgress)
        {
            CurrentStep = currentStep;
            TotalSteps = totalSteps;
            _subProgress = subProgress;
        }
    }
}
