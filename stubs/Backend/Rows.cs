// Stand-in for the company registry and the company's backend server, which can't be had here:
// the rows it keeps, with the JSON names the app's own models use.
using System.Text.Json.Serialization;
using SQLite;

namespace AlsaNix.Backend
{
	/// <summary>
	/// Base of every row the app downloads: the transfer code it is sent with, the change sequence
	/// number of its last write, and the deletion mark that keeps a deleted row as a tombstone.
	/// </summary>
	public abstract class Row
	{
		[JsonPropertyName("codtr")]
		public string Codtr { get; set; }

		[JsonIgnore]
		public long Changed { get; set; }

		[JsonIgnore]
		public bool Deleted { get; set; }

		/// <summary>
		/// Code that tells the app to delete the row: "3" for patients, staff, forms and caregivers.
		/// </summary>
		internal virtual string DeleteCode() => "3";
	}

	public class Patient : Row
	{
		[PrimaryKey, JsonPropertyName("spitex_id")]
		public long SpitexId { get; set; }

		[JsonPropertyName("patientnumber")]
		public long PatientId { get; set; }

		[JsonPropertyName("prename")]
		public string Firstname { get; set; }

		[JsonPropertyName("name")]
		public string Lastname { get; set; }

		[JsonPropertyName("street")]
		public string Street { get; set; }

		[JsonPropertyName("postcode")]
		public string Zipcode { get; set; }

		[JsonPropertyName("location")]
		public string City { get; set; }

		[JsonPropertyName("birthdate")]
		public string Birthday { get; set; }

		[JsonPropertyName("phone")]
		public string Telephone { get; set; }

		[JsonPropertyName("team")]
		public string Team { get; set; }
	}

	/// <summary>
	/// Staff member as the app stores it; "nummer" is the staff id used to sign in.
	/// </summary>
	public class Personal : Row
	{
		[PrimaryKey, JsonPropertyName("nummer")]
		public long Id { get; set; }

		[JsonPropertyName("vorname")]
		public string Firstname { get; set; }

		[JsonPropertyName("nachname")]
		public string Lastname { get; set; }

		[JsonPropertyName("barmanid")]
		public long BarmanId { get; set; }

		[JsonPropertyName("funktion")]
		public long Function { get; set; }

		[JsonPropertyName("nickname")]
		public string Nickname { get; set; }
	}

	/// <summary>
	/// Caregiver of a patient. Origin ("device/staff/cg_number") marks a caregiver created on a
	/// device, so that the same upload sent again updates it instead of adding it twice.
	/// </summary>
	public class ContactPerson : Row
	{
		[JsonPropertyName("patientnumber")]
		public long PatientId { get; set; }

		[PrimaryKey, JsonPropertyName("cg_number")]
		public int ContactPersonId { get; set; }

		[JsonPropertyName("prename")]
		public string Prename { get; set; }

		[JsonPropertyName("name")]
		public string Name { get; set; }

		[JsonPropertyName("street")]
		public string Street { get; set; }

		[JsonPropertyName("postcode")]
		public string Postcode { get; set; }

		[JsonPropertyName("location")]
		public string Location { get; set; }

		[JsonPropertyName("birthdate")]
		public string Birthdate { get; set; }

		[JsonPropertyName("phone")]
		public string Phone { get; set; }

		[JsonPropertyName("team")]
		public string Team { get; set; }

		[JsonPropertyName("civil_state")]
		public string CivilState { get; set; }

		[JsonPropertyName("relationship")]
		public string Relationship { get; set; }

		[JsonPropertyName("cohabitant")]
		public string Cohabitant { get; set; }

		[JsonPropertyName("profession")]
		public string Profession { get; set; }

		[JsonPropertyName("ext1")]
		public string Ext1 { get; set; }

		[JsonPropertyName("ext2")]
		public string Ext2 { get; set; }

		[JsonPropertyName("ext3")]
		public string Ext3 { get; set; }

		[JsonPropertyName("ext4")]
		public string Ext4 { get; set; }

		[JsonIgnore, Indexed]
		public string Origin { get; set; }
	}

	/// <summary>
	/// Form type; type 1 is filled without a caregiver, every other type needs one.
	/// </summary>
	public class Form : Row
	{
		[PrimaryKey, JsonPropertyName("id")]
		public int Id { get; set; }

		[JsonPropertyName("name")]
		public string Name { get; set; }

		[JsonPropertyName("abbreviation")]
		public string Abbreviation { get; set; }

		[JsonPropertyName("description")]
		public string Description { get; set; }

		[JsonPropertyName("type")]
		public int Type { get; set; }

		[JsonPropertyName("erdat")]
		public string Erdat { get; set; }

		[JsonPropertyName("aendat")]
		public string Aendat { get; set; }

		[JsonPropertyName("aenid")]
		public int Aenid { get; set; }
	}

	/// <summary>
	/// Question of a form, identified by Id and Version; the JSON keys are the app's property names
	/// except FORM_ID and AREA_DESC.
	/// </summary>
	public class Question : Row
	{
		/// <summary>
		/// Single-column key for the pair, "Id/Version", as Delete&lt;Question&gt; takes it.
		/// </summary>
		[PrimaryKey, JsonIgnore]
		public string Key { get => Id + "/" + Version; set { } }

		public long Id { get; set; }

		[JsonPropertyName("FORM_ID")]
		public long FormId { get; set; }

		public int Version { get; set; }
		public int? Type { get; set; }
		public int? QType { get; set; }
		public int? Nr { get; set; }
		public int? Subnr { get; set; }
		public int? Raster { get; set; }
		public string Content { get; set; }

		/// <summary>
		/// "1" or "0" as a JSON string, the only form the app reads.
		/// </summary>
		public string Obligatory { get; set; }

		public string Erdat { get; set; }
		public string Aendat { get; set; }
		public int? Aenid { get; set; }
		public string Area { get; set; }

		[JsonPropertyName("AREA_DESC")]
		public string AreaDesc { get; set; }

		public string Headline { get; set; }
		public string Text1 { get; set; }
		public string Text2 { get; set; }
		public string Text3 { get; set; }
		public string ICode { get; set; }
		public string Item { get; set; }

		/// <summary>
		/// Questions are deleted in the app by an empty code.
		/// </summary>
		internal override string DeleteCode() => "";
	}

	/// <summary>
	/// Answer to one question of one form of a patient; Frage_Id 0 is the form's header row. Origin
	/// ("device/staff/id") marks an answer uploaded from a device, as on ContactPerson.
	/// </summary>
	public class Answer : Row
	{
		[PrimaryKey, JsonPropertyName("id")]
		public long Id { get; set; }

		[JsonPropertyName("frage_id")]
		public long FrageId { get; set; }

		[JsonPropertyName("version")]
		public int? Version { get; set; }

		[JsonPropertyName("assessment")]
		public int? Assessment { get; set; }

		[JsonPropertyName("patientnummer")]
		public long PatientId { get; set; }

		[JsonPropertyName("datum")]
		public string Datum { get; set; }

		[JsonPropertyName("fallnummer")]
		public string Fallnummer { get; set; }

		[JsonPropertyName("typ")]
		public string Typ { get; set; }

		[JsonPropertyName("wert")]
		public string Wert { get; set; }

		[JsonPropertyName("extension1")]
		public string Extension1 { get; set; }

		[JsonPropertyName("extension2")]
		public string Extension2 { get; set; }

		[JsonPropertyName("extension3")]
		public string Extension3 { get; set; }

		[JsonPropertyName("extension4")]
		public string Extension4 { get; set; }

		[JsonPropertyName("erdat")]
		public string Erdat { get; set; }

		[JsonPropertyName("aendat")]
		public string Aendat { get; set; }

		[JsonPropertyName("aenid")]
		public long? Aenid { get; set; }

		[JsonPropertyName("pos")]
		public int? Pos { get; set; }

		[JsonPropertyName("ignore")]
		public int? Ue { get; set; }

		[JsonIgnore, Indexed]
		public string Origin { get; set; }

		/// <summary>
		/// Answers are deleted in the app by an empty code.
		/// </summary>
		internal override string DeleteCode() => "";
	}

	/// <summary>
	/// A company known to the registry, with the settings its backend hands out at sign-in.
	/// </summary>
	public class Company
	{
		[PrimaryKey, JsonPropertyName("id")]
		public string Id { get; set; }

		[JsonPropertyName("backend_id")]
		public int BackendId { get; set; }

		[JsonPropertyName("name")]
		public string Name { get; set; }

		[JsonPropertyName("networktimeout")]
		public int NetworkTimeout { get; set; }

		[JsonPropertyName("logretaintimespan")]
		public int LogRetainTimespan { get; set; }

		[JsonPropertyName("rmforcefullsync")]
		public bool Rmforcefullsync { get; set; }

		[JsonPropertyName("instantsync")]
		public bool Instantsync { get; set; }
	}

	/// <summary>
	/// Sign-in data of a staff member. The password is kept in plain text: this stand-in holds only
	/// the made-up staff of its seed file.
	/// </summary>
	public class Account
	{
		[PrimaryKey, JsonPropertyName("nummer")]
		public long StaffId { get; set; }

		[JsonPropertyName("company")]
		public string CompanyId { get; set; }

		[JsonPropertyName("password")]
		public string Password { get; set; }

		[JsonPropertyName("displayname")]
		public string DisplayName { get; set; }

		[JsonPropertyName("team")]
		public string Team { get; set; }
	}

	/// <summary>
	/// Access token issued at sign-in for one staff member on one device.
	/// </summary>
	public class Token
	{
		[PrimaryKey]
		public string Value { get; set; }

		public long StaffId { get; set; }
		public string DeviceId { get; set; }
	}

	/// <summary>
	/// One download, acknowledged by its token; Snapshot is the change sequence number it covers.
	/// </summary>
	public class Delivery
	{
		[PrimaryKey]
		public string Token { get; set; }

		public long StaffId { get; set; }
		public string DeviceId { get; set; }
		public long Snapshot { get; set; }
		public bool Acked { get; set; }
	}

	/// <summary>
	/// Change sequence number up to which a staff member on a device ("device/staff") holds the
	/// data, set by the last acknowledged download.
	/// </summary>
	public class Watermark
	{
		[PrimaryKey]
		public string Key { get; set; }

		public long Snapshot { get; set; }
	}
}
