using System;

namespace AlsaNix.Core.Exceptions
{
	/// <summary>
	/// Thrown when a login without network does not match the stored password and staff id.
	/// </summary>
	public class OfflineLoginFailedException : Exception
	{
		public OfflineLoginFailedException(string message) : base(message)
		{
		}
	}
}
