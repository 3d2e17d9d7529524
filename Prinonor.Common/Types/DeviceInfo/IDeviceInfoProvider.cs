using System;

namespace Prinonor.Common.Types.DeviceInfo
{
	/// <summary>
	/// Describes the device the app runs on.
	/// </summary>
	public interface IDeviceInfoProvider
	{
		/// <summary>
		/// Version of the installed app.
		/// </summary>
		Version Version { get; }

		/// <summary>
		/// An id that stays the same for this device.
		/// </summary>
		string UniqueDeviceId { get; }
	}
}
