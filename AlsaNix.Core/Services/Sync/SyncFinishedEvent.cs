/*
 * Messenger message published when a sync run ends, successfully or not, carrying that run's
 * SyncProgress.
 */
using MvvmCross.Plugin.Messenger;

namespace AlsaNix.Core.Services.Sync
{
    public class SyncFinishedEvent : MvxMessage
    {
        public SyncProgress Progress { get; }
        
        internal SyncFinishedEvent(object sender, SyncProgress progress)
            : base(sender)
        {
            Progress = progress;
        }
    }
}
