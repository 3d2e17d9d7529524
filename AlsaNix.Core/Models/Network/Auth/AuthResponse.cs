/*
 * Login response carrying the access token, the API version and several session settings. The
 * initializers supply defaults that stay in place when the JSON omits a field.
 */
using Newtonsoft.Json;

namespace AlsaNix.Core.Models.Network.Auth
{
    public class AuthResponse
    {
        [JsonProperty("accesstoken")]
        public string Accesstoken { get; set; }

        [JsonProperty("api_version")]
        public int ApiVersion { get; set; }

        [JsonProperty("api_revision")]
        public int ApiRevision { get; set; }

        [JsonProperty("displayname")]
        public string Displayname { get; set; }

        [JsonProperty("initials")]
        public string Initials { get; set; }

        [JsonProperty("company")]
        public string Company { get; set; }

        [JsonProperty("team")]
        public string Team { get; set; }

        /// <summary>
        /// Instantsync defaults to true, NetworkTimeout to 30 and LogRetainTimespan to 7;
        /// Rmforcefullsync has no initializer and stays false when absent.
        /// </summary>
        [JsonProperty("instantsync")]
        public bool Instantsync { get; set; } = true;

        [JsonProperty("networktimeout")]
        public int NetworkTimeout { get; set; } = 30;

        [JsonProperty("rmforcefullsync")]
        public bool Rmforcefullsync { get; set; }

        [JsonProperty("logretaintimespan")]
        public int LogRetainTimespan { get; set; } = 7;
    }
}
