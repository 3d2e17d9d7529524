using System;

namespace Prinonor.Common.Types.DeviceInfo
{
	/// <summary>
	/// Base of the platform specific device info providers.
	/// </summary>
	public abstract class BaseDeviceInfoProvider : IDeviceInfoProvider
	{
		/// <inheritdoc />
		public abstract Version Version { get; }

		/// <inheritdoc />
		public abstract string UniqueDeviceId { get; }
	}
}
