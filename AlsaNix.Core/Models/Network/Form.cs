/*
 * Form definition received in a sync and stored in SQLite. Id comes from the JSON and is the
 * primary key, without auto-increment.
 */
using System;
using Newtonsoft.Json;
using AlsaNix.Core.Models.Database;
using SQLite;

namespace AlsaNix.Core.Models.Network
{
    public class Form : TransferEntity
    {
        [PrimaryKey]
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("abbreviation")]
        public string Abbreviation { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("type")]
        public int Type { get; set; }

        /// <summary>
        /// Erdat and Aendat are non-nullable, so a missing JSON field leaves default(DateTime),
        /// unlike the nullable dates on Question and Answer.
        /// </summary>
        [JsonProperty("erdat")]
        public DateTime Erdat { get; set; }

        [JsonProperty("aendat")]
        public DateTime Aendat { get; set; }

        [JsonProperty("aenid")]
        public int Aenid { get; set; }

        public override long GetId()
        {
            return Id;
        }
    }
}
