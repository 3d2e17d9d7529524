/*
 * Loads the list projection of one patient: SpitexId, PatientId and the names. The SQL is built
 * from the Patient table mapping, so table and column names follow the mapping. The id is bound to
 * the single ? placeholder.
 */
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite.Database;
using AlsaNix.Core.Extensions;
using AlsaNix.Core.Models.Database;
using AlsaNix.Core.Models.Database.Projections;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace AlsaNix.Core.Services.Patient
{
	internal class QueryPatientQuery : IQuery<PatientListEntryProjection>
	{
		private readonly long _clientId;

		public QueryPatientQuery(long clientId)
		{
			_clientId = clientId;
		}

		#region QueryPatientQuery
		public async Task<PatientListEntryProjection> Execute(SQLiteAsyncConnectionExt connection, CancellationToken ct = default(CancellationToken))
		{
			var query = GetQuery(connection);
			var projections = await connection.QueryAsync<PatientListEntryProjection>(query, _clientId).AnyContext();
			// PatientId is matched by equality, so at most one row is expected. FirstOrDefault
			// gives null when nothing matched, and the first row if several did.
			return projections.FirstOrDefault();
		}
		#endregion QueryPatientQuery

		private static string GetQuery(SQLiteAsyncConnectionExt connection)
		{
			var patientMapping = connection.GetMapping<Models.Database.Patient>();
			// The aliases must equal the projection's property names so that QueryAsync can fill
			// PatientListEntryProjection.
			return $@"
select 
	{patientMapping.PropertyToColumnName(nameof(Models.Database.Patient.SpitexId))} as SpitexId,
	{patientMapping.PropertyToColumnName(nameof(Models.Database.Patient.PatientId))} as PatientId,
	{patientMapping.PropertyToColumnName(nameof(Models.Database.Patient.Firstname))} as Firstname,
	{patientMapping.PropertyToColumnName(nameof(Models.Database.Patient.Lastname))} as Lastname
from {patientMapping.TableName}
where {patientMapping.PropertyToColumnName(nameof(Models.Database.Patient.PatientId))} = ?
";
		}
	}
}
