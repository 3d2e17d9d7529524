using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite.Database;
using AlsaNix.Core.Extensions;
using AlsaNix.Core.Models.Database.User.Questionnaire;

namespace AlsaNix.Core.Services.Questionnaire.Queries
{
    /// <summary>
    /// Query to the local database to fetch the questions of a form type
    /// NOTE: Only fetches the latest version
    /// </summary>
    public class QuestionnaireFetchQuery : IQuery<List<Question>>
    {
        private readonly int _formTypeId;

        /// <summary>
        /// Create the query with the desired questionnaire form type
        /// </summary>
        /// <param name="formTypeId">Questionnaire form type id</param>
        public QuestionnaireFetchQuery(int formTypeId)
        {
            _formTypeId = formTypeId;
        }

        public async Task<List<Question>> Execute(
            SQLiteAsyncConnectionExt connection,
            CancellationToken ct = default)
        {
            var query = GetQuery(connection.GetMapping<Question>(), _formTypeId);

            return await connection.QueryAsync<Question>(query).AnyContext();
        }

        private static string GetQuery(SQLite.TableMapping mapping, int formTypeId)
        {
            // The version is the highest one in the whole table, not per form type, so a form type
            // with no rows in that version returns an empty list.
            return $@"
select t1.* from {mapping.TableName} t1
where {mapping.PropertyToColumnName(nameof(Question.Version))} =
	(
		select max(t2.{mapping.PropertyToColumnName(nameof(Question.Version))}) from {mapping.TableName} t2
	)
    and
    {mapping.PropertyToColumnName(nameof(Question.FormId))} = {formTypeId}
order by
	t1.{mapping.PropertyToColumnName(nameof(Question.Nr))},
	t1.{mapping.PropertyToColumnName(nameof(Question.Subnr))}
";
        }
    }
}
