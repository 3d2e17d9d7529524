/*
 * Personal record stored in SQLite and received as JSON with German keys. Id comes from "nummer",
 * is the auto-incremented primary key and is what GetId returns.
 */
using Newtonsoft.Json;
using SQLite;

namespace AlsaNix.Core.Models.Database
{
    public class Personal : TransferEntity
    {
        [PrimaryKey, AutoIncrement]
        [JsonProperty("nummer")]
        public long Id { get; set; }

        [JsonProperty("vorname"), MaxLength(30)]
        public string Firstname { get; set; }

        [JsonProperty("nachname"), MaxLength(35)]
        public string Lastname { get; set; }

        [JsonProperty("barmanid")]
        public long BarmanId { get; set; }

        [JsonProperty("funktion")]
        public long Function { get; set; }

        [JsonProperty("nickname"), MaxLength(16)]
        public string Nickname { get; set; }

        public override long GetId()
        {
            return Id;
        }
    }
}
