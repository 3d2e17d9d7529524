/*
 * Base class of synced records: it adds the one-character "codtr" field and makes each subclass
 * name its key through GetId.
 */
using Newtonsoft.Json;
using SQLite;

namespace AlsaNix.Core.Models.Database
{
    public abstract class TransferEntity : ITransferEntity<long>
    {
        [JsonProperty("codtr"), MaxLength(1)]
        public string Codtr { get; set; }

        public abstract long GetId();
    }
}
