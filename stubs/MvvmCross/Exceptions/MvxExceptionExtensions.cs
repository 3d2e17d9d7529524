// Stand-in for MvvmCross (not available from any registry here): exception text for logs.
using System;

namespace MvvmCross.Exceptions
{
	public static class MvxExceptionExtensions
	{
		/// <summary>
		/// Type, message and stack trace, with the inner exceptions.
		/// </summary>
		public static string ToLongString(this Exception exception)
			=> exception.ToString();
	}
}
