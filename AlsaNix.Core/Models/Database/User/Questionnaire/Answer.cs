/*
 * Answer to a questionnaire question, stored as a SQLite row and exchanged as JSON under the
 * German keys in the JsonProperty attributes. Equality and hashing use only the question id and
 * version. Two answers with different Id, patient or value therefore compare equal when they refer
 * to the same question version. ResetForNewAnswer clears the bookkeeping fields while keeping the
 * question id and the value fields, and New creates an answer whose Id is the shared GeneralAppID.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;

namespace AlsaNix.Core.Models.Database.User.Questionnaire
{
    public class Answer : ITransferEntity<long>
    {
        [PrimaryKey, JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("frage_id")]
        public long Frage_Id { get; set; }

        [JsonProperty("version")]
        public int? Version { get; set; }

        [JsonProperty("assessment")]
        public int? Assessment { get; set; }

        [JsonProperty("patientnummer")]
        public long Patientennummer { get; set; }

        [JsonProperty("datum")]
        public DateTime? Datum { get; set; }

        [JsonProperty("fallnummer"), SQLite.MaxLength(16)]
        public string Fallnummer { get; set; }

        [JsonProperty("typ"), SQLite.MaxLength(1)]
        public string Typ { get; set; }

        [JsonProperty("wert"), SQLite.MaxLength(16)]
        public string Wert { get; set; }

        [JsonProperty("extension1"), SQLite.MaxLength(512)]
        public string Extension1 { get; set; }

        [JsonProperty("extension2"), SQLite.MaxLength(512)]
        public string Extension2 { get; set; }

        [JsonProperty("extension3"), SQLite.MaxLength(512)]
        public string Extension3 { get; set; }

        [JsonProperty("extension4"), SQLite.MaxLength(512)]
        public string Extension4 { get; set; }

        [JsonProperty("erdat")]
        public DateTime? Erdat { get; set; }

        [JsonProperty("aendat")]
        public DateTime? Aendat { get; set; }

        [JsonProperty("aenid")]
        public long? Aenid { get; set; }

        [JsonProperty("pos")]
        public int? Pos { get; set; }

        /// <summary>
        /// The property is named Ue but maps to the JSON field "ignore".
        /// </summary>
        [JsonProperty("ignore")]
        public int? Ue { get; set; }

        [JsonProperty("codtr"), SQLite.MaxLength(1)]
        public string Codtr { get; set; }

        /// <summary>
        /// Keeps Id, Frage_Id, Wert, the four extensions and Ue; every other field is nulled, and
        /// Patientennummer is set to 0. Because Version is cleared, the hash code changes and the
        /// answer then equals other answers to the same question with a null Version. It should
        /// therefore not be reset while it is held in a hash-based collection.
        /// </summary>
        public virtual void ResetForNewAnswer()
        {
            Codtr = null;
            Pos = null;
            Datum = null;
            Aendat = null;
            Aenid = null;
            Erdat = null;
            Fallnummer = null;
            Assessment = null;
            Patientennummer = 0;
            Typ = null;
            Version = null;
        }

        public long GetId()
        {
            return Id;
        }

        /// <summary>
        /// Id is ignored here, so Distinct, HashSet or dictionary keys treat answers to the same
        /// question and version as duplicates.
        /// </summary>
        public override bool Equals(object obj)
        {
            var answer = obj as Answer;
            return answer != null &&
                   Frage_Id == answer.Frage_Id &&
                   EqualityComparer<int?>.Default.Equals(Version, answer.Version);
        }

        public override int GetHashCode()
        {
            // Combines the same two fields that Equals compares, which keeps equal answers on
            // equal hash codes. The multiplications overflow and wrap in C#'s default unchecked
            // context.
            var hashCode = 1223216746;
            hashCode = hashCode * -1521134295 + Frage_Id.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<int?>.Default.GetHashCode(Version);
            return hashCode;
        }

        /// <summary>
        /// This is a public mutable static, so any code can change the Id that New assigns from
        /// then on.
        /// </summary>
        public static int GeneralAppID = -1;

        /// <summary>
        /// Every answer created here starts with Id equal to GeneralAppID, which is -1 unless it
        /// has been changed. Only Id is set; all other fields keep their defaults.
        /// </summary>
        public static Answer New() =>
            new Answer {Id = GeneralAppID};
    }
}
