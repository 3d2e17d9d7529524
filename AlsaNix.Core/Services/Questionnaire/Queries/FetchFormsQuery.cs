/*
 * Builds one SQL statement from the Answer and Form table mappings, so table and column names
 * follow those mappings rather than fixed text. It runs the statement with four transfer codes and
 * the patient id as numbered parameters. It returns one SelectableForm per header row that matches
 * a form type.
 */
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite.Database;
using AlsaNix.Core.Extensions;
using AlsaNix.Core.Models.Database;
using AlsaNix.Core.Models.Database.User.Questionnaire;
using AlsaNix.Core.Models.Network;

namespace AlsaNix.Core.Services.Questionnaire.Queries
{
    /// <summary>
    /// Lists the forms of one patient: each header row (Frage_Id 0) joined with its form type
    /// through Extension4, ordered by position. The state follows the header's Codtr: locked "0"
    /// is Locked, complete "1" and "4" are Finished, editing "2" is Unfinished, anything else
    /// Pending.
    /// </summary>
    public class FetchFormsQuery : IQuery<SelectableForm[]>
    {
        private readonly long _patientId;

        public FetchFormsQuery(long patientId)
        {
            _patientId = patientId;
        }

        public async Task<SelectableForm[]> Execute(SQLiteAsyncConnectionExt connection, CancellationToken ct = default)
        {
            // The mappings are read from the connection on each run, so the query text is rebuilt
            // on every call.
            var query = GetQuery(connection.GetMapping<Answer>(), connection.GetMapping<Form>());

            // The argument order must match the numbers ?1 to ?5 in the query: the four codes
            // first, then the patient id as ?5.
            var forms = await connection.QueryAsync<SelectableForm>(query,
                TransferCode.Questionnaire.Locked,
                TransferCode.Questionnaire.Complete,
                TransferCode.Questionnaire.CompleteAndReadyToSync,
                TransferCode.Questionnaire.Editing,
                _patientId).AnyContext();
            return forms.ToArray();
        }

        private static string GetQuery(SQLite.TableMapping answers, SQLite.TableMapping forms)
        {
            // The qualified Codtr column is built once and reused in all three CASE tests.
            var codtr = $"a.{answers.PropertyToColumnName(nameof(Answer.Codtr))}";
            // An inner join drops any header row whose Extension4 names no form type. The CASE
            // branches are tested in order, so a code matching none of ?1 to ?4 becomes Pending.
            // The FormState values are written into the text as integers, which map back onto the
            // enum.
            return $@"
select
    f.{forms.PropertyToColumnName(nameof(Form.Id))} as FormTypeId,
    f.{forms.PropertyToColumnName(nameof(Form.Name))} as FormTypeName,
    f.{forms.PropertyToColumnName(nameof(Form.Abbreviation))} as FormTypeAbbreviation,
    f.{forms.PropertyToColumnName(nameof(Form.Type))} as FormTypeType,
    a.{answers.PropertyToColumnName(nameof(Answer.Pos))} as Position,
    CASE
        WHEN {codtr} = ?1 THEN {(int) FormState.Locked}
        WHEN {codtr} IN (?2, ?3) THEN {(int) FormState.Finished}
        WHEN {codtr} = ?4 THEN {(int) FormState.Unfinished}
        ELSE {(int) FormState.Pending}
    END as State
from {answers.TableName} a
    join {forms.TableName} f on f.{forms.PropertyToColumnName(nameof(Form.Id))} = a.{answers.PropertyToColumnName(nameof(Answer.Extension4))}
where
    a.{answers.PropertyToColumnName(nameof(Answer.Frage_Id))} = 0
    AND
    a.{answers.PropertyToColumnName(nameof(Answer.Patientennummer))} = ?5
order by a.{answers.PropertyToColumnName(nameof(Answer.Pos))}
";
        }
    }
}
