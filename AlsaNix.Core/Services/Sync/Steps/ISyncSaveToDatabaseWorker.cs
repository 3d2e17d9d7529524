/*
 * Sync step that writes to the database, taking a cancellation token and reporting ProgressState
 * to the given progress sink.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.Common.MvvmCross.Core;
using Prinonor.ContentModel.Progress;

namespace AlsaNix.Core.Services.Sync.Steps
{
	public interface ISyncSaveToDatabaseWorker
	{
		Task Execute(CancellationToken ct, IProgress<ProgressState> progress);
	}
}
