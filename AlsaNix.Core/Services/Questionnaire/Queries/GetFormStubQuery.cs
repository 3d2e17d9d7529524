using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite.Database;
using AlsaNix.Core.Extensions;
using AlsaNix.Core.Models.Database.Projections;
using AlsaNix.Core.Models.Database.User.Questionnaire;

namespace AlsaNix.Core.Services.Questionnaire.Queries
{
    /// <summary>
    /// Reads the header row of one form, as written by CreateFormStub: Frage_Id 0, the position,
    /// the patient and the form type id as text. The contact person id is the one
    /// SetContactPersonQuery stored in Wert; null when none is set yet.
    /// </summary>
    public class GetFormStubQuery : IQuery<FormStubProjection>
    {
        private readonly int _position;
        private readonly long _patientId;
        private readonly int _formTypeId;

        public GetFormStubQuery(int position, long patientId, int formTypeId)
        {
            _position = position;
            _patientId = patientId;
            _formTypeId = formTypeId;
        }

        /// <summary>
        /// Returns null when the form has no header row.
        /// </summary>
        public async Task<FormStubProjection> Execute(SQLiteAsyncConnectionExt connection, CancellationToken ct = default)
        {
            var query = GetQuery(connection.GetMapping<Answer>());

            var stubs = await connection.QueryAsync<FormStubProjection>(query, _position, _patientId, _formTypeId.ToString()).AnyContext();
            return stubs.FirstOrDefault();
        }

        private static string GetQuery(SQLite.TableMapping mapping)
        {
            return $@"
select
    {mapping.PropertyToColumnName(nameof(Answer.Id))} as Id,
    {mapping.PropertyToColumnName(nameof(Answer.Wert))} as ContactPersonId
from {mapping.TableName}
where
    {mapping.PropertyToColumnName(nameof(Answer.Frage_Id))} = 0
    AND
    {mapping.PropertyToColumnName(nameof(Answer.Pos))} = ?
    AND
    {mapping.PropertyToColumnName(nameof(Answer.Patientennummer))} = ?
    AND
    {mapping.PropertyToColumnName(nameof(Answer.Extension4))} = ?
";
        }
    }
}
