/*
 * Response reporting whether a user exists; a missing "user_exists" key leaves the value false.
 */
using Prinonor.Common.Mono;
using Newtonsoft.Json;

namespace AlsaNix.Core.Models.Network.Auth
{
    [Preserve(AllMembers = true)]
    public class UserExistsResponse
    {
        [JsonProperty("user_exists")]
        public bool UserExists { get; set; }
    }
}
