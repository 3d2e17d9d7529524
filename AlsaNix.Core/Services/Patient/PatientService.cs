/*
 * Reads patients from the database of the staff member who is currently signed in. Each public
 * method first awaits the current user from the staff service. It then runs one query on that
 * user's connection inside a transaction. Lookup by id goes either to FindAsync for the full
 * entity or to QueryPatientQuery for the list projection. Free-text lookup goes to
 * SearchPatientQuery.
 */
using Prinonor.Common;
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite.Database;
using AlsaNix.Core.Models.Database;
using AlsaNix.Core.Models.Database.Projections;
using AlsaNix.Core.Services.Staff;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AlsaNix.Core.Services.Patient
{
	public class PatientService : IPatientService
	{
		private readonly IStaffService _staffService;

		public PatientService(IStaffService staffService)
		{
			_staffService = staffService.NotNull();
		}

		#region IPatientService
		public async Task<AlsaNix.Core.Models.Database.Patient> GetClient(long clientId)
		{
			// The connection belongs to the current user, so this lookup must finish before any
			// query can run.
			var staff = await _staffService.GetCurrentUser().AnyContext();
			return await staff.Connection.RunInTransaction(c => GetClientInternal(c, clientId)).AnyContext();
		}

		private Task<AlsaNix.Core.Models.Database.Patient> GetClientInternal(SQLiteAsyncConnectionExt c, long clientId)
		{
			// Looks the row up by primary key and returns the full Patient entity, not the
			// four-column projection.
			return c.FindAsync<AlsaNix.Core.Models.Database.Patient>(clientId);
		}

		public async Task<PatientListEntryProjection> GetClientProjection(long clientId)
		{
			var activeStaff = await _staffService.GetCurrentUser().AnyContext();
			// Returns null when no patient has this id, because QueryPatientQuery takes
			// FirstOrDefault of the rows.
			return await activeStaff.Connection.RunInTransaction(c => GetClientProjectionInternal(c, clientId)).AnyContext();
		}

		private Task<PatientListEntryProjection> GetClientProjectionInternal(SQLiteAsyncConnectionExt c, long clientId)
		{
			var query = new QueryPatientQuery(clientId);
			return query.Execute(c);
		}

		public async Task<List<PatientListEntryProjection>> Search(string searchText)
		{
			var activeStaff = await _staffService.GetCurrentUser().AnyContext();
			// Null, empty or whitespace-only text lists every patient, not none.
			return await activeStaff.Connection.RunInTransaction(c => SearchInternal(c, searchText)).AnyContext();
		}

		private Task<List<PatientListEntryProjection>> SearchInternal(SQLiteAsyncConnectionExt connection, string searchText)
		{
			var query = new SearchPatientQuery(searchText);
			return query.Execute(connection);
		}
		#endregion IPatientService
	}
}
