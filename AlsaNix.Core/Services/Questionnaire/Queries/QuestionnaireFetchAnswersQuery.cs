/*
 * Builds a select of whole Answer rows from the Answer and Question mappings and runs it with
 * position, patient id and form type id as positional parameters. The rows are wrapped in
 * RawQuestionnaireAnswers. PrepareToEdit runs on that object only when the form is not locked.
 */
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite.Database;
using AlsaNix.Core.Extensions;
using AlsaNix.Core.Models.Database.User.Questionnaire;

namespace AlsaNix.Core.Services.Questionnaire.Queries
{
    /// <summary>
    /// Loads the answers of one form: the rows of the position and patient whose question belongs
    /// to the form type, the header row excluded. The answers of a form that is not locked are
    /// prepared for editing.
    /// </summary>
    public class QuestionnaireFetchAnswersQuery : IQuery<RawQuestionnaireAnswers>
    {
        private readonly int _formTypeId;
        private readonly int _position;
        private readonly long _patientId;
        private readonly bool _isLocked;

        public QuestionnaireFetchAnswersQuery(int formTypeId, int position, long patientId, bool isLocked)
        {
            _formTypeId = formTypeId;
            _position = position;
            _patientId = patientId;
            _isLocked = isLocked;
        }

        public async Task<RawQuestionnaireAnswers> Execute(SQLiteAsyncConnectionExt connection, CancellationToken ct = default)
        {
            var query = GetQuery(connection.GetMapping<Answer>(), connection.GetMapping<Question>());

            // The arguments fill the three ? placeholders in order of appearance: Pos, then
            // Patientennummer, then the FormId in the subquery.
            var rows = await connection.QueryAsync<Answer>(query, _position, _patientId, _formTypeId).AnyContext();
            var answers = new RawQuestionnaireAnswers(rows);
            // A locked form keeps its answers exactly as read from the database.
            if (!_isLocked)
            {
                answers.PrepareToEdit();
            }

            return answers;
        }

        private static string GetQuery(SQLite.TableMapping answers, SQLite.TableMapping questions)
        {
            // select * returns every column, so each row maps onto Answer in full. The subquery
            // keeps only answers whose Frage_Id is the id of a question of this form type.
            return $@"
select * from {answers.TableName}
where
    {answers.PropertyToColumnName(nameof(Answer.Pos))} = ?
    AND
    {answers.PropertyToColumnName(nameof(Answer.Patientennummer))} = ?
    AND
    {answers.PropertyToColumnName(nameof(Answer.Frage_Id))} in
    (
        select {questions.PropertyToColumnName(nameof(Question.Id))} from {questions.TableName}
        where {questions.PropertyToColumnName(nameof(Question.FormId))} = ?
    )
";
        }
    }
}
