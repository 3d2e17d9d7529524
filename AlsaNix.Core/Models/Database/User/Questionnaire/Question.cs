/*
 * Questionnaire question stored in SQLite and read from JSON; apart from FormId and AreaDesc, the
 * JSON names come from the property names. A question is identified by the pair of Id and Version,
 * which Equals and GetHashCode compare. Content holds the short answer-format code that the
 * extension methods classify, and Raster holds the expected number of comma-separated options.
 * Obligatory is read through MussBooleanConverter, which turns the strings "1" and "0" into a
 * boolean.
 */
using System;
using Newtonsoft.Json;
using AlsaNix.Core.Extensions;
using SQLite;

namespace AlsaNix.Core.Models.Database.User.Questionnaire
{
    public class Question : TransferEntity
    {
        /// <summary>
        /// Both Id and Version carry PrimaryKey, matching the Id-plus-Version identity used by
        /// Equals.
        /// </summary>
        [PrimaryKey]
        public long Id { get; set; }

        [JsonProperty("FORM_ID")]
        public long FormId { get; set; }

        [PrimaryKey]
        public int Version { get; set; }

        public int? Type { get; set; }

        public int? QType { get; set; }

        public int? Nr { get; set; }

        public int? Subnr { get; set; }

        public int? Raster { get; set; }

        [SQLite.MaxLength(16)]
        public string Content { get; set; }

        /// <summary>
        /// The attribute supplies the converter, so it applies to this property only.
        /// </summary>
        [JsonConverter(typeof(MussBooleanConverter))]
        public bool Obligatory { get; set; }

        public DateTime? Erdat { get; set; }

        public DateTime? Aendat { get; set; }

        public int? Aenid { get; set; }

        [SQLite.MaxLength(16)]
        public string Area { get; set; }

        [SQLite.MaxLength(255)]
        [JsonProperty("AREA_DESC")]
        public string AreaDesc { get; set; }

        [SQLite.MaxLength(255)]
        public string Headline { get; set; }

        [SQLite.MaxLength(512)]
        public string Text1 { get; set; }

        [SQLite.MaxLength(512)]
        public string Text2 { get; set; }

        [SQLite.MaxLength(512)]
        public string Text3 { get; set; }

        [SQLite.MaxLength(16)]
        public string ICode { get; set; }

        [SQLite.MaxLength(16)]
        public string Item { get; set; }

        /// <summary>
        /// Two versions of the same question count as different objects in collections; no other
        /// fields are compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            var question = obj as Question;
            return question != null &&
                   Id == question.Id &&
                   Version == question.Version;
        }

        public override int GetHashCode()
        {
            var hashCode = -612338121;
            hashCode = hashCode * -1521134295 + Id.GetHashCode();
            hashCode = hashCode * -1521134295 + Version.GetHashCode();
            return hashCode;
        }

        public override long GetId()
        {
            return Id;
        }
    }

    /// <summary>
    /// Read-only converter for flags sent as JSON strings.
    /// </summary>
    public class MussBooleanConverter : JsonConverter
    {
        public override bool CanRead => true;

        /// <summary>
        /// With CanWrite false, Json.NET serializes the property with its default handling and
        /// never calls WriteJson.
        /// </summary>
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(bool?);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            // reader.Value is cast to string, so a numeric token makes the cast throw. "1" gives
            // true; "0" and any other string, including null, give false.
            string value = (string) reader.Value;

            if ("1".Equals(value))
            {
                return true;
            }
            else if ("0".Equals(value))
            {
                return false;
            }
            else
            {
                return false;
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
