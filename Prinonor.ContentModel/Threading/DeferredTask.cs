/*
 * Runs an async delegate after a delay and merges repeated requests. A request during the delay
 * restarts it, and a request during a run queues one more run. ScheduleInternal drives a
 * four-state machine under _lock and starts Dispatch only from Initial. Dispatch loops over
 * ScheduleAndRun while ConsiderReSchedule reports a queued run, completing and then replacing the
 * completion source after each pass.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.Common.Extensions;

namespace Prinonor.ContentModel.Threading
{
    public class DeferredTask
    {
        private readonly object _lock = new object();
        private readonly Func<CancellationToken, Task> _runner;
        private readonly int _defaultDeferralInMilliseconds;
        private int _currentDeferralInMilliseconds;
        private State _state;
        private CancellationTokenSource _cancellationTokenSource;

        private TaskCompletionSource<bool> _completionSource = new TaskCompletionSource<bool>();
        [DebuggerBrowsable(DebuggerBrowsableState.Never), SuppressMessage("ReSharper", "NotAccessedField.Local")]
        private EventHandler<ExceptionEventArgs> ExceptionOccured;

        /// <summary>
        /// TotalMilliseconds is truncated to int, so a deferral under one millisecond becomes zero
        /// and fails the check below; ScheduleInstant is the zero-delay path.
        /// </summary>
        public DeferredTask(Func<CancellationToken, Task> runner, TimeSpan defaultDeferral) : this(runner, (int)defaultDeferral.TotalMilliseconds) { }

        private DeferredTask(Func<CancellationToken, Task> runner, int defaultDeferralInMilliseconds)
        {
            SimpleContracts.RequiresNotNull(runner, nameof(runner));
            SimpleContracts.Requires<ArgumentException>(defaultDeferralInMilliseconds > 0, $"{nameof(defaultDeferralInMilliseconds)} should be greater than zero");

            _runner = runner;
            _defaultDeferralInMilliseconds = defaultDeferralInMilliseconds;
        }

        private void ScheduleInternal(int deferralInMilliseconds)
        {
            // Stored before the lock and read by ScheduleAndRun at the start of each pass, so the
            // latest request sets the next or restarted delay.
            Interlocked.Exchange(ref _currentDeferralInMilliseconds, deferralInMilliseconds);
            lock (_lock)
            {

                switch (_state)
                {
                    case State.WaitingForExecution:
                        // Aborts the pending Task.Delay; Dispatch sees its own token cancelled
                        // while still WaitingForExecution and waits again with the new deferral.
                        _cancellationTokenSource?.Cancel();
                        break;
                    case State.Running:
                        // A running delegate is not interrupted; ConsiderReSchedule turns
                        // ReScheduled into one more pass afterwards.
                        _state = State.ReScheduled;
                        break;
                    case State.ReScheduled:
                        break;
                    default:
                        // Dispatch runs synchronously up to Task.Yield while _lock is held, so the
                        // loop proceeds only after the state below is set. Without the yield, a
                        // zero deferral would reach ScheduleAndRun's state check while still
                        // Initial.
                        Dispatch().FireAndForget();
                        _state = State.WaitingForExecution;
                        break;
                }
            }
        }

        public void ScheduleInstant() => ScheduleInternal(0);

        public void Schedule() => ScheduleInternal(_defaultDeferralInMilliseconds);

        public void Cancel()
        {
            CancellationTokenSource cts;
            lock (_lock)
            {
                _state = State.Initial;
                cts = _cancellationTokenSource;
                _cancellationTokenSource = null;
            }
            // Cancelling outside the lock keeps token callbacks from running while _lock is held;
            // the old loop then never starts another pass.
            cts?.Cancel();
        }

        private async Task Dispatch()
        {
            _cancellationTokenSource = new CancellationTokenSource();
            // Each pass completes this local; finally replaces it and the field, so no source is
            // completed twice.
            var completion = _completionSource;
            var cancellationToken = _cancellationTokenSource.Token;
            await Task.Yield();
            bool recheck;
            do
            {
                try
                {
                    await ScheduleAndRun(cancellationToken).ConfigureAwait(false);
                    recheck = ConsiderReSchedule();
                    completion.TrySetResult(true);
                }
                catch (TaskCanceledException ex)
                {
                    // A cancellation from another token, such as one inside the delegate, ends the
                    // pass as cancelled.
                    if (ex.CancellationToken != cancellationToken)
                    {
                        recheck = ConsiderReSchedule();
                        completion.TrySetCanceled();
                    }
                    else
                    {
                        // Our own delay was cancelled: restart only if a reschedule is pending on
                        // our token, not after Cancel reset the state or a newer loop took over.
                        lock (_lock)
                        {
                            if (_state == State.WaitingForExecution && _cancellationTokenSource?.Token == cancellationToken)
                            {
                                _cancellationTokenSource = new CancellationTokenSource();
                                cancellationToken = _cancellationTokenSource.Token;
                                recheck = true;
                            }
                            else
                            {
                                recheck = false;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    recheck = ConsiderReSchedule();
                    completion.TrySetException(ex);
                    ExceptionOccured?.Invoke(this, new ExceptionEventArgs(ex));
                }
                finally
                {
                    lock (_lock)
                    {
                        completion = _completionSource = new TaskCompletionSource<bool>();
                    }
                }
            } while (recheck);
        }
        
        private async Task ScheduleAndRun(CancellationToken cancellationToken)
        {
            var deferralInMilliseconds = _currentDeferralInMilliseconds;
            if (deferralInMilliseconds > 0) await Task.Delay(deferralInMilliseconds, cancellationToken).ConfigureAwait(false);
            lock (_lock)
            {
                // Any state other than WaitingForExecution after the delay throws here, and
                // Dispatch treats that as a failed pass.
                SimpleContracts.Requires<InvalidOperationException>(_state == State.WaitingForExecution, $"Is in state {_state:g}. Required State: {nameof(State.WaitingForExecution)}");
                _state = State.Running;
            }
            await _runner(cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// True only if a request came during the run; otherwise Initial lets the next Schedule
        /// start a fresh Dispatch.
        /// </summary>
        private bool ConsiderReSchedule()
        {
            lock (_lock)
            {
                if (_state == State.ReScheduled)
                {
                    _state = State.WaitingForExecution;
                    return true;
                }
                _state = State.Initial;
                return false;
            }
        }

        private enum State
        {
            Initial = 0,
            WaitingForExecution,
            Running,
            ReScheduled
        }
    }

    /// <summary>
    /// Carries a failed pass's exception to ExceptionOccured handlers; null is rejected.
    /// </summary>
    public class ExceptionEventArgs : EventArgs
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never), SuppressMessage("ReSharper", "NotAccessedField.Local")]
        private readonly Exception OccuredException;

        public ExceptionEventArgs(Exception occuredException)
        {
            SimpleContracts.RequiresNotNull(occuredException, nameof(occuredException));
            OccuredException = occuredException;
        }
    }
}
