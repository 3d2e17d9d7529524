// Stand-in for the company registry and the company's backend server, which can't be had here:
// its state in an own SQLite file, first filled from seed.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using SQLite;

namespace AlsaNix.Backend
{
	/// <summary>
	/// Companies, staff, tokens and the synced rows. Every write of a synced row takes the next
	/// change sequence number, so a download can hand out what changed since a device's last
	/// acknowledged download; deleted rows stay as tombstones and go out with their delete code.
	/// </summary>
	public class BackendStore : IDisposable
	{
		private static readonly Type[] SyncedTypes =
			{ typeof(Patient), typeof(Personal), typeof(ContactPerson), typeof(Form), typeof(Question), typeof(Answer) };

		private readonly SQLiteConnection _db;
		private long _sequence;

		public BackendStore(string databasePath, string seedPath)
		{
			_db = new SQLiteConnection(databasePath);
			_db.CreateTables(CreateFlags.None, SyncedTypes.Concat(new[]
				{ typeof(Company), typeof(Account), typeof(Token), typeof(Delivery), typeof(Watermark) }).ToArray());
			foreach (var type in SyncedTypes)
			{
				_sequence = Math.Max(_sequence,
					_db.ExecuteScalar<long>($"select coalesce(max(Changed), 0) from {_db.GetMapping(type).TableName}"));
			}

			if (_db.Table<Account>().Count() == 0)
			{
				Seed(seedPath);
			}
		}

		#region Seed

		private void Seed(string seedPath)
		{
			var seed = JsonDocument.Parse(File.ReadAllText(seedPath)).RootElement;
			List<T> Read<T>(string key) => seed.GetProperty(key).Deserialize<List<T>>(BackendServer.Json);

			_db.RunInTransaction(() =>
			{
				_db.InsertAll(Read<Company>("company"));
				_db.InsertAll(Read<Account>("staff"));
				Read<Personal>("staff").ForEach(Write);
				Read<Patient>("patient").ForEach(Write);
				Read<ContactPerson>("contact_person").ForEach(Write);
				Read<Form>("forms").ForEach(Write);
				Read<Question>("questions").ForEach(Write);
			});
		}

		#endregion

		#region Rows (also for tests that change the server's data)

		/// <summary>
		/// Inserts or replaces a row as a live row that the next download hands out.
		/// </summary>
		public void Save<T>(T row) where T : Row
		{
			lock (_db)
			{
				row.Deleted = false;
				Write(row);
			}
		}

		/// <summary>
		/// Marks the row with this key as deleted; downloads then send it with its delete code.
		/// </summary>
		public void Delete<T>(object primaryKey) where T : Row, new()
		{
			lock (_db)
			{
				var row = _db.Get<T>(primaryKey);
				row.Deleted = true;
				Write(row);
			}
		}

		public List<T> Table<T>() where T : new()
		{
			lock (_db)
			{
				return _db.Table<T>().ToList();
			}
		}

		private void Write<T>(T row) where T : Row
		{
			row.Changed = ++_sequence;
			_db.InsertOrReplace(row);
		}

		#endregion

		#region Companies, staff and tokens

		public Company FindCompany(string companyId)
		{
			lock (_db)
			{
				return _db.Find<Company>(companyId);
			}
		}

		/// <summary>
		/// Null when the id is not numeric or no staff member has it.
		/// </summary>
		public Account FindAccount(string staffId)
		{
			lock (_db)
			{
				return long.TryParse(staffId, out var id) ? _db.Find<Account>(id) : null;
			}
		}

		public Personal FindPersonal(long staffId)
		{
			lock (_db)
			{
				return _db.Find<Personal>(staffId);
			}
		}

		/// <summary>
		/// Issues a new token for the staff member on this device; the one issued before for the
		/// same pair stops being valid.
		/// </summary>
		public string IssueToken(Account account, string deviceId)
		{
			lock (_db)
			{
				var token = NewToken();
				_db.Execute("delete from Token where StaffId = ? and DeviceId = ?", account.StaffId, deviceId);
				_db.Insert(new Token { Value = token, StaffId = account.StaffId, DeviceId = deviceId });
				return token;
			}
		}

		public Token FindToken(string value)
		{
			lock (_db)
			{
				return value == null ? null : _db.Find<Token>(value);
			}
		}

		private static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();

		#endregion

		#region Sync

		/// <summary>
		/// Everything (tombstones included) when full or when the device has acknowledged nothing
		/// yet, otherwise the rows written since its last acknowledged download; the staff member's
		/// own Personal row always. The reply carries the token that acknowledges it.
		/// </summary>
		public Dictionary<string, object> Download(Token token, bool full)
		{
			lock (_db)
			{
				var since = full ? 0 : _db.Find<Watermark>(token.DeviceId + "/" + token.StaffId)?.Snapshot ?? 0;
				var delivery = new Delivery
					{ Token = NewToken(), StaffId = token.StaffId, DeviceId = token.DeviceId, Snapshot = _sequence };
				_db.Insert(delivery);

				var personal = Changed<Personal>(since);
				if (personal.All(p => p.Id != token.StaffId))
				{
					personal.Add(Outgoing(_db.Get<Personal>(token.StaffId)));
				}

				return new Dictionary<string, object>
				{
					["@CompletenessAcknowledgementToken"] = delivery.Token,
					["@CurrentTimeStamp"] = DateTimeOffset.Now.ToString("o"),
					["patient"] = Changed<Patient>(since),
					["personal"] = personal,
					["contact_person"] = Changed<ContactPerson>(since),
					["forms"] = Changed<Form>(since),
					["questions"] = Changed<Question>(since),
					["answers"] = Changed<Answer>(since)
				};
			}
		}

		private List<T> Changed<T>(long since) where T : Row, new()
		{
			return _db.Query<T>($"select * from {_db.GetMapping<T>().TableName} where Changed > ?", since)
				.Select(Outgoing).ToList();
		}

		/// <summary>
		/// A live row goes out with its stored code ("1" when it has none), never "4", which would
		/// make the app upload it again.
		/// </summary>
		private static T Outgoing<T>(T row) where T : Row
		{
			row.Codtr = row.Deleted ? row.DeleteCode() : row.Codtr ?? "1";
			return row;
		}

		/// <summary>
		/// Stores uploaded caregivers and answers as complete ("1"). A row sent again (the app
		/// resends everything when its sync rolled back) is found by its origin and updated; an
		/// answer to the same question of the same form keeps the id of the stored one; a client
		/// id that another row already has is replaced by a new one, and header answers that name
		/// a caregiver by its client number get the caregiver's stored number.
		/// </summary>
		public void Upload(Token token, List<ContactPerson> contactPersons, List<Answer> answers)
		{
			var origin = token.DeviceId + "/" + token.StaffId + "/";
			lock (_db)
			{
				_db.RunInTransaction(() =>
				{
					foreach (var person in contactPersons ?? new List<ContactPerson>())
					{
						var personOrigin = origin + person.ContactPersonId;
						var known = _db.Table<ContactPerson>().FirstOrDefault(c => c.Origin == personOrigin);
						person.Origin = personOrigin;
						person.ContactPersonId = known?.ContactPersonId
							?? (_db.Find<ContactPerson>(person.ContactPersonId) == null ? person.ContactPersonId : (int)NextId<ContactPerson>());
						person.Codtr = "1";
						Save(person);
					}

					foreach (var answer in answers ?? new List<Answer>())
					{
						var caregiverOrigin = origin + answer.Wert;
						var patientId = answer.PatientId;
						var caregiver = answer.FrageId == 0 && answer.Wert != null
							? _db.Table<ContactPerson>().FirstOrDefault(c => c.Origin == caregiverOrigin && c.PatientId == patientId)
							: null;
						answer.Wert = caregiver?.ContactPersonId.ToString() ?? answer.Wert;

						var answerOrigin = origin + answer.Id;
						var known = _db.Table<Answer>().FirstOrDefault(a => a.Origin == answerOrigin);
						var stored = _db.Find<Answer>(answer.Id);
						var same = stored != null && stored.PatientId == answer.PatientId && stored.Pos == answer.Pos &&
						           stored.FrageId == answer.FrageId && stored.Version == answer.Version;
						answer.Origin = known == null && same ? stored.Origin : answerOrigin;
						answer.Id = known?.Id ?? (stored == null || same ? answer.Id : NextId<Answer>());
						answer.Codtr = "1";
						Save(answer);
					}
				});
			}
		}

		private long NextId<T>()
		{
			var mapping = _db.GetMapping<T>();
			return _db.ExecuteScalar<long>($"select coalesce(max({mapping.PK.Name}), 0) + 1 from {mapping.TableName}");
		}

		/// <summary>
		/// Acknowledges a download: the device now holds everything up to its snapshot. An unknown
		/// or repeated token changes nothing.
		/// </summary>
		public void Confirm(string deliveryToken)
		{
			lock (_db)
			{
				var delivery = deliveryToken == null ? null : _db.Find<Delivery>(deliveryToken);
				if (delivery == null || delivery.Acked)
				{
					return;
				}

				delivery.Acked = true;
				_db.Update(delivery);
				_db.InsertOrReplace(new Watermark
					{ Key = delivery.DeviceId + "/" + delivery.StaffId, Snapshot = delivery.Snapshot });
			}
		}

		#endregion

		public void Dispose()
		{
			lock (_db)
			{
				_db.Dispose();
			}
		}
	}
}
