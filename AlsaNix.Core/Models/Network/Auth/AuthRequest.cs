/*
 * Login credentials, serialized under the JSON keys "user_id" and "password".
 */
using Prinonor.Common.Mono;
using Newtonsoft.Json;

namespace AlsaNix.Core.Models.Network.Auth
{
    [Preserve(AllMembers = true)]
    public class AuthRequest
    {
        [JsonProperty("user_id")]
        public string UserId { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }
    }
}
