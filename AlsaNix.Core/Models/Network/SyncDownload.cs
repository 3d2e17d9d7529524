/*
 * Payload of a sync download: lists of patients, Personal records, contact persons, forms,
 * questions and answers, plus two "@"-prefixed metadata strings. A list whose key is absent from
 * the JSON stays null, so readers must check before iterating.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using AlsaNix.Core.Extensions;
using AlsaNix.Core.Models.Database;
using AlsaNix.Core.Models.Database.User.Questionnaire;

namespace AlsaNix.Core.Models.Network
{
    public class SyncDownload
    {
        /// <summary>
        /// The property name is spelled differently from the JSON key; the attribute alone decides
        /// the mapping.
        /// </summary>
        [JsonProperty("@CompletenessAcknowledgementToken")]
        public string CompletnessAcknowledgementToken { get; set; }

        [JsonProperty("@CurrentTimeStamp")]
        public string CurrentTimeStamp { get; set; }

        [JsonProperty("patient")]
        public List<Patient> Patients { get; set; }

        [JsonProperty("personal")]
        public List<Personal> Personal { get; set; }

        [JsonProperty("contact_person")]
        public List<ContactPerson> ContactPersons { get; set; }

        [JsonProperty("forms")]
        public List<Form> Forms { get; set; }

        [JsonProperty("questions")]
        public List<Question> Questions { get; set; }

        [JsonProperty("answers")]
        public List<Answer> Answers { get; set; }
    }
}
