/*
 * Contact person of a patient, linked by PatientId, stored in SQLite and synchronised as JSON.
 * Unlike Patient, none of its text fields carry a MaxLength, and Birthdate is kept as a string.
 * Ext1 to Ext4 are generic string fields mapped to "ext1" to "ext4".
 */
using Newtonsoft.Json;
using AlsaNix.Core.Models.Database;
using SQLite;

namespace AlsaNix.Core.Models.Network
{
    public class ContactPerson : TransferEntity
    {
        [JsonProperty("patientnumber")]
        public long PatientId { get; set; }

        /// <summary>
        /// The int key is auto-incremented in SQLite and mapped to the JSON field "cg_number".
        /// </summary>
        [PrimaryKey, AutoIncrement]
        [JsonProperty("cg_number")]
        public int ContactPersonId { get; set; }

        [JsonProperty("prename")]
        public string Prename { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("street")]
        public string Street { get; set; }

        [JsonProperty("postcode")]
        public string Postcode { get; set; }

        [JsonProperty("location")]
        public string Location { get; set; }

        [JsonProperty("birthdate")]
        public string Birthdate { get; set; }

        [JsonProperty("phone")]
        public string Phone { get; set; }
        
        [JsonProperty("team")]
        public string Team { get; set; }
        
        [JsonProperty("civil_state")]
        public string CivilState { get; set; }
        
        [JsonProperty("relationship")]
        public string Relationship { get; set; }
        
        [JsonProperty("cohabitant")]
        public string Cohabitant { get; set; }
        
        [JsonProperty("profession")]
        public string Profession { get; set; }
        
        [JsonProperty("ext1")]
        public string Ext1 { get; set; }
        
        [JsonProperty("ext2")]
        public string Ext2 { get; set; }
        
        [JsonProperty("ext3")]
        public string Ext3 { get; set; }
        
        [JsonProperty("ext4")]
        public string Ext4 { get; set; }

        /// <summary>
        /// Widens the int key to the long that TransferEntity requires.
        /// </summary>
        public override long GetId()
        {
            return ContactPersonId;
        }
    }
}
