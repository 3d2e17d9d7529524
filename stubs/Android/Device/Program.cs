// Stands in for an Android device (there is no Android here): the console that a user or a script
// drives. It boots the app against the backend, prints the screen, and takes one command a line from
// stdin, printing the settled screen after each.
using System;
using System.IO;
using System.Text;

namespace AlsaNix.Device
{
	public static class Program
	{
		private const string Help = @"commands (one a line; # starts a comment):
  type <id> <text>        type into a text field (replaces its text)
  tap <id>                tap a view; longtap <id> for a long tap
  row <list-id> <n>       tap row n of a list; longrow <list-id> <n> for a long tap
  menu <item-id>          tap a toolbar menu item; up taps the toolbar's back arrow
  button positive|negative|neutral, item <n>   tap a dialog button or list item
  date <yyyy-mm-dd>, time <hh:mm>              pick in the date or time picker and confirm
  swipe left|right [id]   swipe across the list (or the view)
  back                    the Back key
  launch                  tap the app's icon on the home screen (after Back has closed it)
  network off|on          switch the device's network
  wait [seconds]          wait, then show the screen
  quit
An <id> is a view's id as the screen shows it: name, or name:n where a name occurs more than once,
or a view's ""text"".";

		/// <summary>
		/// Options: --backend http://127.0.0.1:5080 (else ALSANIX_REGISTRY_URL, else that address) and
		/// --data folder (default ./device-data).
		/// </summary>
		public static int Main(string[] args)
		{
			Console.OutputEncoding = Encoding.UTF8;
			var data = "device-data";
			var registry = Environment.GetEnvironmentVariable("ALSANIX_REGISTRY_URL");
			for (var i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--data")
					data = args[i + 1];
				else if (args[i] == "--backend")
					registry = args[i + 1].TrimEnd('/') + "/index.php?backendurl&id=";
				else
					return Usage();
			}
			if (args.Length % 2 != 0)
				return Usage();
			registry ??= "http://127.0.0.1:5080/index.php?backendurl&id=";
			Console.WriteLine($"device: data {Path.GetFullPath(data)}, registry {registry}");
			Console.WriteLine("(type help for the commands)");
			var device = VirtualDevice.Boot(data, registry);
			Console.Write(device.Settle());
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
					continue;
				if (Console.IsInputRedirected)
					Console.WriteLine("> " + line);
				if (line == "quit")
					break;
				Console.WriteLine(line == "help" ? Help : "");
				try
				{
					if (line != "help")
						Console.Write(device.Run(line));
				}
				catch (TimeoutException e)
				{
					Console.WriteLine("! " + e.Message);
				}
			}
			return 0;
		}

		private static int Usage()
		{
			Console.Error.WriteLine("usage: AlsaNix.Device [--backend http://127.0.0.1:5080] [--data ./device-data]");
			return 2;
		}
	}
}
