using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Prinonor.Common.Debugging;

namespace Prinonor.Common.Extensions
{
	public static class TaskExtensions
	{
		/// <summary>
		/// Awaits the task without coming back to the captured synchronisation context.
		/// </summary>
		public static ConfiguredTaskAwaitable AnyContext(this Task task) => task.ConfigureAwait(false);

		/// <inheritdoc cref="AnyContext(Task)"/>
		public static ConfiguredTaskAwaitable<T> AnyContext<T>(this Task<T> task) => task.ConfigureAwait(false);

		/// <summary>
		/// Lets the task run without awaiting it; a fault is written to the <see cref="Logger"/>
		/// instead of being lost.
		/// </summary>
		public static void FireAndForget(this Task task)
		{
			task.ContinueWith(t => Logger.Error("Fire and forget task failed! " + t.Exception),
				TaskContinuationOptions.OnlyOnFaulted);
		}
	}
}
