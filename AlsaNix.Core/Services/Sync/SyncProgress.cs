/*
 * Tracks one sync run for observers. It holds the latest progress state and text key and raises an
 * event when either changes. It also owns a cancellation source whose token the chain runs under.
 */
using System;
using System.Threading;
using Prinonor.ContentModel.Progress;

namespace AlsaNix.Core.Services.Sync
{
    public class SyncProgress
    {
        private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        public ProgressState Progress { get; private set; }
        public string ProgressTextKey { get; private set; }
        public CancellationToken CancellationToken => _cancellationTokenSource.Token;

        public Exception Exception { get; private set; }

        public event ProgressChangedEvent OnProgressChanged;

        public event ProgressTextKeyChangedEvent OnProgressTextKeyChanged;

        /// <summary>
        /// Failing cancels the run's token as well as recording the exception, so steps that are
        /// still running are asked to stop.
        /// </summary>
        internal void Fail(Exception exception)
        {
            _cancellationTokenSource.Cancel();
            Exception = exception;
        }

        public void Cancel()
        {
            _cancellationTokenSource.Cancel();
        }

        internal void UpdateProgress(ProgressState progress)
        {
            Progress = progress;
            // Handlers are called synchronously, on whichever thread reports the progress.
            OnProgressChanged?.Invoke(progress);
        }

        internal void UpdateProgressText(string textKey)
        {
            ProgressTextKey = textKey;
            OnProgressTextKeyChanged?.Invoke(textKey);
        }
    }
}
