/*
 * Searches patients for a substring of first name, last name or patient id, ignoring umlauts and
 * ß. ReplaceUmlauts normalizes the search text in C#. Nested SQL REPLACE calls from
 * ReplaceUmlautsSql normalize both the columns and the parameter, so both sides are compared in
 * the same form. Blank search text drops the filter. Results are ordered by last name, first name,
 * then id.
 */
using Prinonor.Common.Sqlite.Database;
using AlsaNix.Core.Extensions;
using AlsaNix.Core.Models.Database;
using AlsaNix.Core.Models.Database.Projections;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace AlsaNix.Core.Services.Patient
{
	class SearchPatientQuery : IQuery<List<PatientListEntryProjection>>
	{
		/// <summary>
		/// The C# and SQL normalizers both apply these pairs, so they must stay in step. For
		/// example, "Müller" becomes "Muller" and "Straße" becomes "Strase".
		/// </summary>
		static readonly List<Tuple<string, string>> UmlautReplacements = new List<Tuple<string, string>>()
		{
			{ Tuple.Create("Ü", "U")},
			{ Tuple.Create("ü", "u") },
			{ Tuple.Create("Ö", "O") },
			{ Tuple.Create("ö", "o") },
			{ Tuple.Create("Ä", "A") },
			{ Tuple.Create("ä", "a") },
			{ Tuple.Create("ß", "s") },
		};

		readonly string _searchString;

		public SearchPatientQuery(string searchString)
		{
			_searchString = searchString;
		}

		#region SearchPatientQuerys
		public Task<List<PatientListEntryProjection>> Execute(SQLiteAsyncConnectionExt connection, CancellationToken ct = default(CancellationToken))
		{
			var doQueryAll = string.IsNullOrWhiteSpace(_searchString);
			var query = GetQuery(connection, doQueryAll);
			// Only the bound value is normalized here. The column side is normalized inside the
			// SQL text.
			return connection.QueryAsync<PatientListEntryProjection>(query, ReplaceUmlauts(_searchString));
		}
		#endregion SearchPatientQuerys

		private static string GetQuery(SQLiteAsyncConnectionExt connection, bool doQueryAll)
		{
			var patientMapping = connection.GetMapping<Models.Database.Patient>();
			return $@"
select 
	{patientMapping.PropertyToColumnName(nameof(Models.Database.Patient.SpitexId))} as SpitexId,
	{patientMapping.PropertyToColumnName(nameof(Models.Database.Patient.PatientId))} as PatientId,
	{patientMapping.PropertyToColumnName(nameof(Models.Database.Patient.Firstname))} as Firstname,
	{patientMapping.PropertyToColumnName(nameof(Models.Database.Patient.Lastname))} as Lastname
from {patientMapping.TableName}
{SearchWhereClause(patientMapping, doQueryAll)}
order by 
	{patientMapping.PropertyToColumnName(nameof(Models.Database.Patient.Lastname))},
	{patientMapping.PropertyToColumnName(nameof(Models.Database.Patient.Firstname))},
	{patientMapping.PropertyToColumnName(nameof(Models.Database.Patient.PatientId))}
";
		}

		private static string SearchWhereClause(TableMapping mapping, bool doQueryAll)
		{
			if (!doQueryAll)
			{
				return $@"
where {CreateSqlSearchString(1,
						   mapping.PropertyToColumnName(nameof(Models.Database.Patient.Firstname)),
						   mapping.PropertyToColumnName(nameof(Models.Database.Patient.Lastname)),
						   mapping.PropertyToColumnName(nameof(Models.Database.Patient.PatientId)))}
";
			}

			return string.Empty;
		}

		public static string ReplaceUmlautsSql(string parameter)
		{
			// Each wrapper adds exactly 19 characters, the length of the template, because every
			// pair is one letter each. Seven pairs give 133 characters plus the parameter.
			var output = new StringBuilder(UmlautReplacements.Count * "REPLACE(, '_', '_')".Length + parameter.Length);
			// All openers come first and all closers after, giving REPLACE(REPLACE(…?1, 'Ü', 'U'),
			// 'ü', 'u')…. The Ü pair is therefore innermost and is applied first.
			foreach (var unused in UmlautReplacements)
			{
				output.Append("REPLACE(");
			}

			output.Append(parameter);

			foreach (var replacePair in UmlautReplacements)
			{
				output.Append(", '").Append(replacePair.Item1).Append("', '").Append(replacePair.Item2).Append("')");
			}

			return output.ToString();
		}

		public static string ReplaceUmlauts(string parameter)
		{
			if (parameter == null)
			{
				return null;
			}

			foreach (var replacePair in UmlautReplacements)
			{
				parameter = parameter.Replace(replacePair.Item1, replacePair.Item2);
			}

			return parameter;
		}

		/// <summary>
		/// For "?1" and columns A and B, this yields "(R(A) like '%'||R(?1)||'%' or R(B) like
		/// '%'||R(?1)||'%')". R is the REPLACE chain. Every column reuses the one numbered
		/// parameter, so a single bound value serves all of them. Aggregate throws
		/// InvalidOperationException if no property is given.
		/// </summary>
		public static string CreateSqlSearchString(int index, params string[] sqlSearchedProperties)
		{
			var paramName = "?" + index.ToString();
			var like = " like '%'||" + ReplaceUmlautsSql(paramName) + @"||'%'";
			var input = sqlSearchedProperties
				.Select(property => ReplaceUmlautsSql(property) + like)
				.Aggregate((current, next) => current + " or " + next);


			return $"({input})";
		}
	}
}
