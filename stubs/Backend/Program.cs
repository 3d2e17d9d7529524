// Stand-in for the company registry and the company's backend server, which can't be had here:
// starts it by itself, e.g. `dotnet run --project stubs/Backend -- --port 5080`.
using System;
using System.IO;

namespace AlsaNix.Backend
{
	public static class Program
	{
		/// <summary>
		/// Port from the first argument or "--port N", else ALSANIX_BACKEND_PORT, else 5080; the state
		/// file from ALSANIX_BACKEND_DB, else backend.db beside the program.
		/// </summary>
		public static void Main(string[] args)
		{
			var index = Array.IndexOf(args, "--port");
			var port = int.Parse(index >= 0 ? args[index + 1]
				: args.Length > 0 ? args[0]
				: Environment.GetEnvironmentVariable("ALSANIX_BACKEND_PORT") ?? "5080");
			var database = Environment.GetEnvironmentVariable("ALSANIX_BACKEND_DB")
			               ?? Path.Combine(AppContext.BaseDirectory, "backend.db");

			using var server = BackendServer.Start(port, database);
			Console.WriteLine($"Backend stand-in listening on {server.BaseUrl} (state in {database})");
			Console.WriteLine($"ALSANIX_REGISTRY_URL={server.RegistryUrl}");
			server.WaitForShutdown();
		}
	}
}
