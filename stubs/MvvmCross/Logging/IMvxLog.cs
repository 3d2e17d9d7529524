// Stand-in for MvvmCross (not available from any registry here): the log that MvvmCross code writes
// to; the platform registers one.
using System;

namespace MvvmCross.Logging
{
	public enum MvxLogLevel
	{
		Trace,
		Debug,
		Info,
		Warn,
		Error,
		Fatal
	}

	public interface IMvxLog
	{
		bool Log(MvxLogLevel logLevel, Func<string> messageFunc, Exception exception = null);
	}

	public static class MvxLogExtensions
	{
		public static void Warn(this IMvxLog logger, string message, params object[] args)
			=> logger.Log(MvxLogLevel.Warn, () => args.Length == 0 ? message : string.Format(message, args));
	}
}
