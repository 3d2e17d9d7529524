/*
 * Sync entry point that returns a SyncProgress, with delegate types for changes of progress state
 * and of the text key.
 */
using Prinonor.Common.MvvmCross.Core;
using Prinonor.ContentModel.Progress;

namespace AlsaNix.Core.Services.Sync
{
	public delegate void ProgressChangedEvent(ProgressState progress);

	public delegate void ProgressTextKeyChangedEvent(string textKey);
	public interface ISyncService
	{
		SyncProgress RequestSynchronization();
	}
}
