/*
 * Deletes all Answer rows stored for one patient at one form position, using a parameterized
 * DELETE whose table and column names come from the connection's mapping of Answer. Execute
 * returns whatever ExecuteAsync reports for that statement.
 */
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite.Database;
using AlsaNix.Core.Extensions;
using AlsaNix.Core.Models.Database.User.Questionnaire;
using SQLite;

namespace AlsaNix.Core.Services.Questionnaire.Queries
{
    public class DeleteFormQuery : IQuery<int>
    {
        private readonly int _pos;
        private readonly long _patientNumber;

        public DeleteFormQuery(int pos, long patientNumber)
        {
            _pos = pos;
            _patientNumber = patientNumber;
        }

        public async Task<int> Execute(SQLiteAsyncConnectionExt connection, CancellationToken ct = default)
        {
            var query = GetQuery(connection);

            // The two arguments fill the placeholders in order, position first and patient number
            // second, so their order must match the WHERE clause built below.
            return await connection.ExecuteAsync(query, _pos, _patientNumber).AnyContext();
        }

        /// <summary>
        /// Column names are resolved through the mapping, not written literally, so the SQL follows
        /// any column renaming on Answer.
        /// </summary>
        private string GetQuery(SQLiteAsyncConnectionExt connection)
        {
            var answers = connection.GetMapping<Answer>();
            return $@"
DELETE FROM {answers.TableName}
	where
        {answers.PropertyToColumnName(nameof(Answer.Pos))} = ?
    AND
        {answers.PropertyToColumnName(nameof(Answer.Patientennummer))} = ?
";
        }
    }
}
