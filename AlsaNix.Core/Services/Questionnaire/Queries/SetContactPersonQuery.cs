/*
 * Writes a contact person id into the Wert column of answer rows whose question id is 0 and whose
 * position, form id and patient number match. The four values are formatted into the UPDATE text
 * as numbers, using column names from the Answer mapping. Execute runs the statement through
 * ExecuteScalarAsync and returns its integer result.
 */
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite.Database;
using AlsaNix.Core.Extensions;
using AlsaNix.Core.Models.Database.User.Questionnaire;
using System.Threading;
using System.Threading.Tasks;

namespace AlsaNix.Core.Services.Questionnaire.Queries
{
	public class SetContactPersonQuery : IQuery<int>
	{
		private readonly int _contactPersonId;
		private readonly int _pos;
		private readonly int _formId;
		private readonly long _patientNumber;

		public SetContactPersonQuery(int contactPersonId, int pos, int formId, long patientNumber)
		{
			_contactPersonId = contactPersonId;
			_pos = pos;
			_formId = formId;
			_patientNumber = patientNumber;
		}

		#region IQuery
		public async Task<int> Execute(SQLiteAsyncConnectionExt connection, CancellationToken ct = default(CancellationToken))
		{
			var query = GetQuery(connection);
			return await connection.ExecuteScalarAsync<int>(query).AnyContext();
		}
		#endregion IQuery

		private string GetQuery(SQLiteAsyncConnectionExt connection)
		{
			// Wert and Frage_Id are resolved by literal property names, while the other columns
			// use nameof. Renaming those two properties is therefore not caught at compile time.
			var answerMapping = connection.GetMapping<Answer>();
			var tableName = answerMapping.TableName;
			// All four conditions must hold. Answer rows for the same patient with any other
			// question id keep their value.
			return $@"
UPDATE {tableName}
	SET {answerMapping.PropertyToColumnName("Wert")} = {_contactPersonId}
WHERE
    {tableName}.{answerMapping.PropertyToColumnName("Frage_Id")} = 0
    AND
    {tableName}.{answerMapping.PropertyToColumnName(nameof(Answer.Pos))} = {_pos}
    AND
    {tableName}.{answerMapping.PropertyToColumnName(nameof(Answer.Extension4))} = {_formId}
    AND
    {tableName}.{answerMapping.PropertyToColumnName(nameof(Answer.Patientennummer))} = {_patientNumber}
";
		}
	}
}
