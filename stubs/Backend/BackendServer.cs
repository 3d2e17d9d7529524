// Stand-in for the company registry and the company's backend server, which can't be had here:
// one HTTP server on 127.0.0.1 that answers both, dispatching on the raw query string.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace AlsaNix.Backend
{
	/// <summary>
	/// Serves the registry route "index.php?backendurl&amp;id=…&amp;deviceId=…" and the backend routes
	/// "index.php?ALSANIXMobile/1_0/auth[&amp;check_user]", "…/sync[&amp;full]" (GET), "…/sync" (POST)
	/// and "…/sync&amp;token=…" (PUT) from the state in a <see cref="BackendStore"/>.
	/// </summary>
	public sealed class BackendServer : IDisposable
	{
		private const string Route = "ALSANIXMobile/1_0/";

		internal static readonly JsonSerializerOptions Json = new JsonSerializerOptions
		{
			PropertyNameCaseInsensitive = true,
			Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
		};

		private readonly WebApplication _app;
		private readonly string _temporaryDatabase;

		private BackendServer(int port, string databasePath)
		{
			_temporaryDatabase = databasePath == null
				? Path.Combine(Path.GetTempPath(), "alsanix-backend-" + Guid.NewGuid().ToString("N") + ".db")
				: null;
			Store = new BackendStore(databasePath ?? _temporaryDatabase,
				Path.Combine(Path.GetDirectoryName(typeof(BackendServer).Assembly.Location), "seed.json"));

			var builder = WebApplication.CreateSlimBuilder();
			builder.Logging.ClearProviders();
			builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, port));
			_app = builder.Build();
			_app.Run(Handle);
			_app.StartAsync().GetAwaiter().GetResult();
			BaseUrl = _app.Urls.First();
		}

		/// <summary>
		/// Starts the server on 127.0.0.1; port 0 takes a free port. Without a database path the state
		/// lives in a new temporary file, filled from seed.json and deleted on Dispose.
		/// </summary>
		public static BackendServer Start(int port = 0, string databasePath = null) => new BackendServer(port, databasePath);

		/// <summary>
		/// Address the server listens on, e.g. "http://127.0.0.1:5080".
		/// </summary>
		public string BaseUrl { get; }

		/// <summary>
		/// The backend Url the registry hands out.
		/// </summary>
		public string BackendUrl => BaseUrl + "/index.php";

		/// <summary>
		/// The value for ALSANIX_REGISTRY_URL: the app appends the company id, "&amp;deviceId=" and the
		/// device id.
		/// </summary>
		public string RegistryUrl => BackendUrl + "?backendurl&id=";

		public BackendStore Store { get; }

		/// <summary>
		/// Blocks until the process is asked to stop (Ctrl+C, SIGTERM).
		/// </summary>
		public void WaitForShutdown() => _app.WaitForShutdown();

		private async Task Handle(HttpContext context)
		{
			var request = context.Request;
			var body = await new StreamReader(request.Body).ReadToEndAsync();
			var parts = (request.QueryString.Value ?? "").TrimStart('?').Split('&');
			var flags = new Dictionary<string, string>();
			foreach (var pair in parts.Skip(1).Select(part => part.Split('=', 2)))
			{
				flags[pair[0]] = pair.Length > 1 ? Uri.UnescapeDataString(pair[1]) : "";
			}

			(int Status, object Reply) result;
			try
			{
				result = Dispatch(request.Method, parts[0], flags, body,
					request.Headers["X-TALLEVIO-Device-ID"].ToString(), request.Headers.Authorization.ToString());
			}
			catch (JsonException e)
			{
				result = (400, Error(e.Message));
			}

			context.Response.StatusCode = result.Status;
			context.Response.ContentType = "application/json; charset=utf-8";
			await context.Response.WriteAsync(JsonSerializer.Serialize(result.Reply, Json));
		}

		private (int, object) Dispatch(string method, string route, Dictionary<string, string> flags, string body,
			string deviceId, string authorization)
		{
			switch (route)
			{
				case "backendurl" when method == "GET":
					var company = Store.FindCompany(flags.GetValueOrDefault("id"));
					return company == null
						? (404, Error("unknown company"))
						: (200, new { Id = company.BackendId, Url = BackendUrl });

				case Route + "auth" when method == "POST":
					var login = JsonSerializer.Deserialize<Login>(body, Json);
					var account = Store.FindAccount(login?.UserId);
					if (flags.ContainsKey("check_user"))
					{
						return (200, new Dictionary<string, object> { ["user_exists"] = account != null });
					}

					return account == null || account.Password != login.Password
						? (401, Error("wrong staff id or password"))
						: (200, AuthReply(account, Store.IssueToken(account, deviceId)));

				case Route + "sync":
					// Authorization: Accesstoken token="…"
					var token = Store.FindToken(Regex.Match(authorization, "token=\"([^\"]*)\"").Groups[1].Value);
					if (token == null)
					{
						return (401, Error("unauthorized"));
					}

					switch (method)
					{
						case "GET":
							return (200, Store.Download(token, flags.ContainsKey("full")));
						case "POST":
							var upload = JsonSerializer.Deserialize<Upload>(body, Json);
							Store.Upload(token, upload?.ContactPersons, upload?.Answers);
							return (200, new { });
						case "PUT" when flags.ContainsKey("token"):
							Store.Confirm(flags["token"]);
							return (200, new { });
					}
					break;
			}

			return (404, Error("unknown route"));
		}

		private Dictionary<string, object> AuthReply(Account account, string token)
		{
			var company = Store.FindCompany(account.CompanyId);
			return new Dictionary<string, object>
			{
				["accesstoken"] = token,
				["api_version"] = 1,
				["api_revision"] = 0,
				["displayname"] = account.DisplayName,
				["initials"] = Store.FindPersonal(account.StaffId)?.Nickname,
				["company"] = company.Name,
				["team"] = account.Team,
				["instantsync"] = company.Instantsync,
				["networktimeout"] = company.NetworkTimeout,
				["rmforcefullsync"] = company.Rmforcefullsync,
				["logretaintimespan"] = company.LogRetainTimespan
			};
		}

		private static object Error(string message) => new { error = message };

		public void Dispose()
		{
			_app.StopAsync().GetAwaiter().GetResult();
			_app.DisposeAsync().AsTask().GetAwaiter().GetResult();
			Store.Dispose();
			if (_temporaryDatabase != null)
			{
				File.Delete(_temporaryDatabase);
			}
		}

		private class Login
		{
			[JsonPropertyName("user_id")]
			public string UserId { get; set; }

			[JsonPropertyName("password")]
			public string Password { get; set; }
		}

		private class Upload
		{
			[JsonPropertyName("contactperson")]
			public List<ContactPerson> ContactPersons { get; set; }

			[JsonPropertyName("answers")]
			public List<Answer> Answers { get; set; }
		}
	}
}
