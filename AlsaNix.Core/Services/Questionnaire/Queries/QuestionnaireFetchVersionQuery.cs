/*
 * Returns the highest questionnaire version stored locally: Execute builds a max() query from the
 * SQLite table mapping of Question and runs it as a scalar on the given connection.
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
    /// Finds out to which version the questionnaire is currently set
    /// </summary>
    public class QuestionnaireFetchVersionQuery : IQuery<int>
    {
        private readonly QuestionnaireType _questionnaireType;

        /// <summary>
        /// Generates query
        /// </summary>
        /// <param name="questionnaireType">Questionnaire type</param>
        public QuestionnaireFetchVersionQuery(QuestionnaireType questionnaireType)
        {
            _questionnaireType = questionnaireType;
        }

        public Task<int> Execute(SQLiteAsyncConnectionExt connection,
            CancellationToken ct = default)
        {
            return Query<Question>(connection);
        }

        private async Task<int> Query<T>(SQLiteAsyncConnectionExt connection)
            where T : Question, new()
        {
            // The mapping comes from T, which must be Question or a subtype with a parameterless
            // constructor.
            var query = GetQuery(connection.GetMapping<T>());

            return await connection.ExecuteScalarAsync<int>(query).AnyContext();
        }

        private static string GetQuery(SQLite.TableMapping mapping)
        {
            // Table and column names come from the mapping rather than literals, and with no where
            // clause the maximum spans every row of the table.
            return $"select max({mapping.PropertyToColumnName(nameof(Question.Version))}) from {mapping.TableName};";
        }
    }
}
