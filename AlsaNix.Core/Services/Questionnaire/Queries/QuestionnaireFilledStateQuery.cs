using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SQLite;
using AlsaNix.Core.Extensions;
using AlsaNix.Core.Models.Database.Projections;
using Prinonor.Common;
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite.Database;

namespace AlsaNix.Core.Services.Questionnaire.Queries
{
	/// <summary>
	/// A query to find out wether the given questionnaire has alreay been started (editing), if questionnaires already exist in
	/// the database (existing) and wether the latest questionnaire of the given type is locked (locked).
	/// </summary>
	public class QuestionnaireFilledStateQuery : IQuery<QuestionnaireFilledStateProjection>
	{
		readonly QuestionnaireTableMapping _questionnaireMapping;
		readonly long _clientId;

		public QuestionnaireFilledStateQuery(QuestionnaireTableMapping questionnaireMapping, long clientId)
		{
			_questionnaireMapping = questionnaireMapping.NotNull();
			_clientId = clientId;
		}

		static string FilledStateQuery(QuestionnaireTableMapping questionnaireMapping)
		{
			var filledMapping = questionnaireMapping.FilledMapping;
			var codtr = filledMapping.PropertyToColumnName("Codtr");

			// query which ensures, that locked questionnaires are sorted first, followed by those being edited
			var orderByLockedQuery = $@"
order by 
	CASE
		WHEN {codtr} = '0' THEN 0
		WHEN {codtr} = '2' THEN 1
		ELSE 2
	END";

			// query which ensures, that latest questionnaires are sorted first
			var orderByMostRecentQuery = @"
order by Pos desc
";
			// Answer rows carry no lock state to rank by, so for that table the newest row by Pos
			// decides; every other table ranks locked ('0') before editing ('2') before the rest.
			var orderByQuery = filledMapping.TableName == "Answer" ? orderByMostRecentQuery : orderByLockedQuery;

			// Only the single top-ranked row is read, so the three flags describe that one row and
			// never an aggregate over the client's rows.
			return $@"
select
	CASE
		WHEN {codtr} = '2' THEN 1
		ELSE 0
	END as Editing,
	CASE
		WHEN {codtr} is null THEN 0
		ELSE 1
	END as Existing,
	CASE
		WHEN {codtr} is '0' THEN 1
		ELSE 0
	END as Locked
from
	{filledMapping.TableName}
where
	{filledMapping.PropertyToColumnName("Patientennummer")} = ?1
{orderByQuery}
limit 1
";
		}

		public async Task<QuestionnaireFilledStateProjection> Execute(SQLiteAsyncConnectionExt connection, CancellationToken ct = default(CancellationToken))
		{
			var query = FilledStateQuery(_questionnaireMapping);
			// The client id is bound as parameter ?1 rather than written into the SQL text.
			var rows = await connection.QueryAsync<QuestionnaireFilledStateProjection>(query, _clientId).AnyContext();
			// Cancellation is checked only after the query has finished, so a running query is not
			// interrupted.
			ct.ThrowIfCancellationRequested();
			var first = rows.FirstOrDefault();
			// With no row for the client, the result reports neither editing nor existing; Locked
			// keeps its default value.
			if (first == null)
			{
				first = new QuestionnaireFilledStateProjection { Editing = false, Existing = false };
			}
			return first;
		}
	}
}
