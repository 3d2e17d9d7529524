using System;
using System.Diagnostics;

namespace Prinonor.Common.Debugging
{
	/// <summary>
	/// Times a scope: starts on construction and logs the elapsed time when disposed.
	/// </summary>
	public sealed class StopwatchUtils : IDisposable
	{
		private readonly string _name;
		private readonly Stopwatch _stopwatch = Stopwatch.StartNew();

		public StopwatchUtils(string name) => _name = name;

		public void Dispose()
		{
			_stopwatch.Stop();
			Logger.Debug($"{_name} took {_stopwatch.ElapsedMilliseconds} ms");
		}
	}
}
