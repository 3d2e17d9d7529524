/*
 * Runs one scalar max query over the Answer table, taking the id column and table name from the
 * connection's mapping.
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
    /// Finds the highest answer id in the local database; 0 when there are no answers.
    /// </summary>
    public class GetMaxAnswersIdQuery : IQuery<long>
    {
        /// <summary>
        /// Holds no state and takes no parameters, so the same instance can be run any number of
        /// times.
        /// </summary>
        public async Task<long> Execute(SQLiteAsyncConnectionExt connection, CancellationToken ct = default)
        {
            var query = GetQuery(connection.GetMapping<Answer>());

            return await connection.ExecuteScalarAsync<long>(query).AnyContext();
        }

        private static string GetQuery(SQLite.TableMapping mapping)
        {
            return $"select max({mapping.PropertyToColumnName(nameof(Answer.Id))}) from {mapping.TableName};";
        }
    }
}
