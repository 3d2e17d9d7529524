using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Prinonor.Common.Extensions;

namespace Prinonor.Common.Net.Http
{
	/// <summary>
	/// Sends objects as JSON and parses JSON answers. Every answer without a success status code
	/// throws an <see cref="ApiException"/>.
	/// </summary>
	public class JsonHttpClient
	{
		private const string JsonMediaType = "application/json";
		private readonly JsonSerializerSettings _settings;

		/// <param name="settings">Serializer settings, the defaults are used when null</param>
		/// <param name="client">Client sending the requests</param>
		public JsonHttpClient(JsonSerializerSettings settings, HttpClient client)
		{
			_settings = settings ?? new JsonSerializerSettings();
			Client = SimpleContracts.NotNull(client, nameof(client));
		}

		/// <summary>
		/// The underlying client, e.g. to change its default headers.
		/// </summary>
		public HttpClient Client { get; }

		public async Task<T> GetParsed<T>(string url) =>
			await Parse<T>(await Send(HttpMethod.Get, url, null).AnyContext()).AnyContext();

		public async Task<T> PostParsed<T>(string url, object body) =>
			await Parse<T>(await Send(HttpMethod.Post, url, body).AnyContext()).AnyContext();

		public Task Post(string url, object body) => Send(HttpMethod.Post, url, body);

		public Task Put(string url, object body) => Send(HttpMethod.Put, url, body);

		private async Task<HttpResponseMessage> Send(HttpMethod method, string url, object body)
		{
			var request = new HttpRequestMessage(method, url);
			if (body != null)
				request.Content = new StringContent(JsonConvert.SerializeObject(body, _settings), Encoding.UTF8, JsonMediaType);

			var response = await Client.SendAsync(request).AnyContext();
			if (!response.IsSuccessStatusCode)
				throw new ApiException(response);
			return response;
		}

		private async Task<T> Parse<T>(HttpResponseMessage response)
		{
			using (response)
			{
				var json = await response.Content.ReadAsStringAsync().AnyContext();
				return JsonConvert.DeserializeObject<T>(json, _settings);
			}
		}
	}
}
