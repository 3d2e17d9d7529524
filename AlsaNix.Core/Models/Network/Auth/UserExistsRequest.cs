/*
 * Request body asking whether a user id exists, sent under "user_id".
 */
using Prinonor.Common.Mono;
using Newtonsoft.Json;

namespace AlsaNix.Core.Models.Network.Auth
{
    [Preserve(AllMembers = true)]
    public class UserExistsRequest
    {
        [JsonProperty("user_id")]
        public string UserId { get; set; }
    }
}
