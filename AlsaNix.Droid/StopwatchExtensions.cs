using System.Diagnostics;
using Prinonor.Common.Debugging;

namespace AlsaNix.Droid
{
	public static class StopwatchExtensions
	{
		/// <summary>
		/// Logs the label with the time the stopwatch has run, e.g. "Setup - Constructor Total: 120 ms".
		/// </summary>
		public static void TraceStopwatch(this Stopwatch stopwatch, string label)
		{
			Logger.Debug($"{label}: {stopwatch.ElapsedMilliseconds} ms");
		}
	}
}
