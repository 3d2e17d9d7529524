/*
 * Source of the JSON HTTP client used for backend calls.
 */
using Prinonor.Common.Net.Http;

namespace AlsaNix.Core.Services
{
	public interface ITallevioHttpProvider
	{
		JsonHttpClient GetClient();
	}
}
