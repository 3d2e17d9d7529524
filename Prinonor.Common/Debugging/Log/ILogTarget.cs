namespace Prinonor.Common.Debugging.Log
{
	/// <summary>
	/// Receives every entry written through the <see cref="Logger"/> once it is registered with
	/// <see cref="Logger.AddTarget"/>.
	/// </summary>
	public interface ILogTarget
	{
		void Log(LogEntry entry);
	}
}
