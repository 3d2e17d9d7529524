using MvvmCross.Plugin.Messenger;

namespace AlsaNix.Core.Services.Sync
{
    /// <summary>
    /// Published inside the transaction, just before the chain runs.
    /// </summary>
    public class SyncStartedEvent : MvxMessage
    {
        public SyncProgress Progress { get; }

        internal SyncStartedEvent(object sender, SyncProgress progress)
            : base(sender)
        {
            Progress = progress;
        }
    }
}
