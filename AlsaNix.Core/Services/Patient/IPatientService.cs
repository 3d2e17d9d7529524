/*
 * Patient lookups: a text search that returns list projections, and a single patient by id, either
 * as a projection or as the full model.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using AlsaNix.Core.Models.Database;
using AlsaNix.Core.Models.Database.Projections;

namespace AlsaNix.Core.Services.Patient
{
	public interface IPatientService
	{
		Task<List<PatientListEntryProjection>> Search(string searchText);
		Task<PatientListEntryProjection> GetClientProjection(long clientId);
		Task<Models.Database.Patient> GetClient(long clientId);
	}
}
