using System.Net.Http;

namespace Prinonor.Common.Net.Http
{
	/// <summary>
	/// Creates the <see cref="HttpClient"/>s of the app, all over the same platform handler when
	/// one is set.
	/// </summary>
	public class HttpClientProvider
	{
		/// <summary>
		/// Handler shared by every created client; .NET's own handler is used when this is null.
		/// </summary>
		public HttpMessageHandler MessageHandler { get; set; }

		/// <summary>
		/// Disposing a created client leaves the shared handler open.
		/// </summary>
		public HttpClient CreateClient() =>
			MessageHandler == null ? new HttpClient() : new HttpClient(MessageHandler, false);
	}
}
