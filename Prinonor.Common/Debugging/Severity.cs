namespace Prinonor.Common.Debugging
{
	/// <summary>
	/// Ordered from the most verbose to the most severe. The values are stored with log entries,
	/// so they must not change.
	/// </summary>
	public enum Severity
	{
		EnteringMethod = 0,
		Trace = 1,
		Verbose = Trace,
		Debug = 2,
		Info = 3,
		Information = Info,
		Warning = 4,
		Error = 5
	}
}
