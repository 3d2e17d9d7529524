using System.Threading.Tasks;

namespace Prinonor.Common.Threading
{
	public static class TaskCompat
	{
		/// <summary>
		/// A task that has already completed successfully.
		/// </summary>
		public static Task CompletedTask => Task.CompletedTask;
	}
}
