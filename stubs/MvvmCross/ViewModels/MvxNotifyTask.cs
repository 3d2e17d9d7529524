// Stand-in for MvvmCross (not available from any registry here): a started task whose failure is
// logged (when an IMvxLog is registered) instead of thrown.
using System;
using System.Threading.Tasks;
using MvvmCross.Logging;

namespace MvvmCross.ViewModels
{
	public sealed class MvxNotifyTask
	{
		private MvxNotifyTask(Task task)
		{
			Task = task;
		}

		public Task Task { get; }

		public static MvxNotifyTask Create(Func<Task> asyncAction)
		{
			Task task;
			try
			{
				task = asyncAction();
			}
			catch (Exception e)
			{
				task = Task.FromException(e);
			}

			task.ContinueWith(failed =>
			{
				var exception = failed.Exception.InnerException;
				if (Mvx.IoCProvider.CanResolve<IMvxLog>())
					Mvx.IoCProvider.Resolve<IMvxLog>().Log(MvxLogLevel.Error, () => "Task failed: " + exception, exception);
			}, TaskContinuationOptions.OnlyOnFaulted);

			return new MvxNotifyTask(task);
		}
	}
}
