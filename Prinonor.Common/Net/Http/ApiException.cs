using System;
using System.Net.Http;

namespace Prinonor.Common.Net.Http
{
	/// <summary>
	/// Thrown by <see cref="JsonHttpClient"/> when the server answers with a status code that is
	/// not a success; the response stays readable through <see cref="Response"/>.
	/// </summary>
	public class ApiException : Exception
	{
		public ApiException(HttpResponseMessage response)
			: base($"Request failed with status {(int)response.StatusCode} ({response.ReasonPhrase})")
		{
			Response = response;
		}

		public HttpResponseMessage Response { get; }
	}
}
