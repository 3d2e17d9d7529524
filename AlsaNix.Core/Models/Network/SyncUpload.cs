/*
 * Payload sent up in a sync, holding contact persons and answers.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using AlsaNix.Core.Extensions;
using AlsaNix.Core.Models.Database;
using AlsaNix.Core.Models.Database.User.Questionnaire;

namespace AlsaNix.Core.Models.Network
{
    public class SyncUpload
    {
        [JsonProperty("contactperson")]
        public List<ContactPerson> ContactPerson { get; set; }

        [JsonProperty("answers")]
        public List<Answer> Answers { get; set; }

        /// <summary>
        /// Null and empty lists count the same, so the upload is empty only when neither list has
        /// an element.
        /// </summary>
        public bool isEmpty()
        {
            return ((ContactPerson == null || ContactPerson.Count <= 0) &&
                    (Answers == null || !(Answers.Count > 0)));
        }
    }
}
