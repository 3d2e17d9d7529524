/*
 * Patient record stored in SQLite and synchronised as JSON whose keys differ from the property
 * names. The local key is SpitexId, which is auto-incremented and returned by GetId, while
 * PatientId holds the "patientnumber" field. MaxLength only shapes the column declaration; SQLite
 * itself does not enforce it.
 */
using Newtonsoft.Json;
using SQLite;

namespace AlsaNix.Core.Models.Database
{
    public class Patient : TransferEntity
    {
        [PrimaryKey, AutoIncrement]
        [JsonProperty("spitex_id")]
        public long SpitexId { get; set; }

        [JsonProperty("patientnumber")]
        public long PatientId { get; set; }

        [JsonProperty("prename"), MaxLength(64)]
        public string Firstname { get; set; }

        [JsonProperty("name"), MaxLength(64)]
        public string Lastname { get; set; }

        [JsonProperty("street"), MaxLength(64)]
        public string Street { get; set; }

        [JsonProperty("postcode"), MaxLength(5)]
        public string Zipcode { get; set; }
        
        [JsonProperty("location"), MaxLength(30)]
        public string City { get; set; }

        /// <summary>
        /// Birthday is kept as text of at most 10 characters, not as a date.
        /// </summary>
        [JsonProperty("birthdate"), MaxLength(10)]
        public string Birthday { get; set; }

        [JsonProperty("phone"), MaxLength(48)]
        public string Telephone { get; set; }

        [JsonProperty("team"), MaxLength(256)]
        public string Team { get; set; }

        public override long GetId()
        {
            return SpitexId;
        }
    }
}
