/*
 * Sets the authorization header on a JsonHttpClient's underlying client, removing any previous
 * value first so that repeated calls replace the token. The header then applies to every later
 * request sent through that client.
 */
using Prinonor.Common.Net.Http;

namespace AlsaNix.Core.Extensions
{
    internal static class JsonHttpClientExtensions
    {
        public static void AddAuthHeader(this JsonHttpClient client, string token)
        {
            client.Client.DefaultRequestHeaders.Remove(Constants.Network.Header.Authorization);
            client.Client.DefaultRequestHeaders.Add(Constants.Network.Header.Authorization, Constants.Network.HeaderValues.AuthValue(token));
        }
    }
}
