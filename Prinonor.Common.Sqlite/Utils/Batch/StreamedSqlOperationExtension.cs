using Prinonor.Common.Extensions;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Prinonor.Common.Sqlite.Utils.Batch
{
	/// <summary>
	/// Extensions methods for the IStreamedSqlOperation interface.
	/// </summary>
	public static class StreamedSqlOperationExtension
	{
		/// <summary>
		/// Push all items in the given IEnumerable to the given SQL operation.
		/// </summary>
		/// <typeparam name="T">Type of SQL operation.</typeparam>
		/// <param name="streamer">The SQL streamed operation.</param>
		/// <param name="items">The list of items to be pushed.</param>
		/// <returns>A <see cref="Task"/> that provides awaitability.</returns>
		public static async Task PushAll<T>(this IStreamedSqlOperation<T> streamer, IEnumerable<T> items)
		{
			foreach (var item in items)
				await streamer.Push(item).AnyContext();

			// The final flush writes the last partial batch. Without it, items below the batch
			// size would never be stored.
			await streamer.Flush().AnyContext();
		}
	}
}
