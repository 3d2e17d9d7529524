// Stand-in for Xamarin.Essentials' Connectivity (network state of the device). The served package
// throws on plain .NET, because its implementation lives in the device's platform code. This one
// reports the state of the machine it runs on, and has a switch that the device stand-in and tests
// turn off to run the app as if offline.
using System.Linq;
using System.Net.NetworkInformation;

namespace Xamarin.Essentials
{
	public enum NetworkAccess
	{
		None,
		Internet
	}

	public static class Connectivity
	{
		/// <summary>
		/// True makes NetworkAccess report None whatever the machine's state.
		/// </summary>
		public static bool SwitchedOff { get; set; }

		/// <summary>
		/// Internet when any network interface besides loopback is up, otherwise None.
		/// </summary>
		public static NetworkAccess NetworkAccess
			=> !SwitchedOff && NetworkInterface.GetAllNetworkInterfaces()
				.Any(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
				? NetworkAccess.Internet
				: NetworkAccess.None;
	}
}
