/*
 * Reads and creates caregiver records, stored as ContactPerson rows, on the connection of the
 * current staff user. Each method first awaits the current user from the staff service, then runs
 * its work inside that connection's transaction. Listing goes through FetchCaregiversQuery, which
 * returns projection rows for one patient. Creating maps a create projection to a new
 * ContactPerson, and loading one caregiver maps a row back to a projection, with id 0 answered
 * from memory.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using SQLite;
using AlsaNix.Core.Extensions;
using AlsaNix.Core.Models.Database;
using AlsaNix.Core.Models.Database.Projections;
using AlsaNix.Core.Models.Network;
using AlsaNix.Core.Services.Staff;

namespace AlsaNix.Core.Services.Caregiver
{
    public class CaregiverService : ICaregiverService
    {
        private readonly IStaffService _staffService;

        public CaregiverService(IStaffService staffService)
        {
            _staffService = staffService;
        }

        /// <summary>
        /// Returns the id, first name and last name of each contact person whose patient id
        /// matches; a patient with no contacts gives an empty array.
        /// </summary>
        public async Task<CaregiverEntryProjection[]> LoadCaregivers(long patientId)
        {
            // get service connection
            var db = await _staffService.GetCurrentUser().AnyContext();

            return await db.Connection.RunInTransaction(async c =>
            {
                // fetch data
                var query = new FetchCaregiversQuery(patientId);
                return await query.Execute(c);
            }).AnyContext();
        }

        public async Task<int> CreateCaregiver(CaregiverCreateProjection newCaregiver)
        {
            // get service connection
            var db = await _staffService.GetCurrentUser().AnyContext();

            // store caregiver
            return await db.Connection.RunInTransaction(async c =>
            {
                // FirstName goes to Name and LastName to Prename, the same pairing that
                // GetCaregiver and the list query use when reading back. The birth date keeps only
                // its date part, written as text in TallevioDateFormat, and the transfer code
                // marks the row as complete and ready to sync.
                var person = new AlsaNix.Core.Models.Network.ContactPerson()
                {
                    PatientId = newCaregiver.PatientId,
                    Prename = newCaregiver.LastName,
                    Name = newCaregiver.FirstName,
                    Birthdate = newCaregiver.BirthDate.Date.ToString(Constants.TallevioDateFormat),
                    CivilState = newCaregiver.CivilState,
                    Relationship = newCaregiver.Relationship,
                    Cohabitant = newCaregiver.Cohabitant,
                    Profession = newCaregiver.Profession,
                    Codtr = TransferCode.Normal.CompleteAndReadyToSync
                };

                // The value returned by InsertAsync is passed straight to the caller.
                return await c.InsertAsync(person);
            }).AnyContext();
        }

        public async Task<CaregiverProjection> GetCaregiver(int contactPersonId)
        {
            // return empty caregiver, since id 0 is always new created one
            if (contactPersonId == 0)
            {
                // Id 0 causes no database access. The placeholder has empty names, patient 0 and
                // the birth date string 01.01.1900.
                return new CaregiverProjection()
                {
                    PatientId = 0,
                    FirstName = "",
                    LastName = "",
                    BirthDate = "01.01.1900"
                };
            }

            // get service data
            var db = await _staffService.GetCurrentUser().AnyContext();

            return await db.Connection.RunInTransaction(async c =>
            {
                // Birthdate is copied back unparsed, in the text form in which it was stored.
                var contact = await c.GetAsync<AlsaNix.Core.Models.Network.ContactPerson>(cp => cp.ContactPersonId == contactPersonId);

                return new CaregiverProjection()
                {
                    PatientId = contact.PatientId,
                    FirstName = contact.Name,
                    LastName = contact.Prename,
                    BirthDate = contact.Birthdate
                };
            }).AnyContext();
        }
    }

    /// <summary>
    /// Builds the caregiver list query from the ORM table mapping, so table and column names follow
    /// the ContactPerson mapping. Each column is aliased to a CaregiverEntryProjection property so
    /// that QueryAsync can fill the projection by name.
    /// </summary>
    public class FetchCaregiversQuery : IQuery<CaregiverEntryProjection[]>
    {
        private readonly long _patientId;

        public FetchCaregiversQuery(long patientId)
        {
            _patientId = patientId;
        }

        public async Task<CaregiverEntryProjection[]> Execute(Prinonor.Common.Sqlite.Database.SQLiteAsyncConnectionExt connection, CancellationToken ct = default)
        {
            var query = GetQuery(connection);
            // The patient id fills the single ? placeholder as a bound parameter instead of being
            // spliced into the SQL text.
            var executed = await connection.QueryAsync<CaregiverEntryProjection>(query, _patientId).AnyContext();

            return executed.ToArray();
        }

        private string GetQuery(Prinonor.Common.Sqlite.Database.SQLiteAsyncConnectionExt connection)
        {
            var contactPersonTable = connection.GetMapping<AlsaNix.Core.Models.Network.ContactPerson>();

            return $@"
select
    cp.{contactPersonTable.PropertyToColumnName(nameof(AlsaNix.Core.Models.Network.ContactPerson.ContactPersonId))} as {nameof(CaregiverEntryProjection.Id)},
    cp.{contactPersonTable.PropertyToColumnName(nameof(AlsaNix.Core.Models.Network.ContactPerson.Name))} as {nameof(CaregiverEntryProjection.FirstName)},
    cp.{contactPersonTable.PropertyToColumnName(nameof(AlsaNix.Core.Models.Network.ContactPerson.Prename))} as {nameof(CaregiverEntryProjection.LastName)}
from {contactPersonTable.TableName} as cp
where cp.{contactPersonTable.PropertyToColumnName(nameof(AlsaNix.Core.Models.Network.ContactPerson.PatientId))} = ?
";
        }
    }
}
