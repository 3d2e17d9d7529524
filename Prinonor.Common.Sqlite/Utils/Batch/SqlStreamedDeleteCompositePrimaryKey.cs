/*
 * Deletes rows of a table whose primary key spans several columns, in batches. Push collects each
 * item's key values in key-column order and counts the item; once the batch is full, Flush sends
 * one DELETE whose WHERE clause ORs one AND group per item. Callers must call Flush at the end so
 * that a partial last batch is also deleted.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Threading;
using SQLite;

namespace Prinonor.Common.Sqlite.Utils.Batch
{
	public class SqlStreamedDeleteCompositePrimaryKey<T> : IStreamedSqlOperation<T>
	{
		private readonly SQLiteAsyncConnectionExt _connection;
		private readonly int _batchSize;
		private readonly TableMapping _mapping;
		private readonly List<TableMapping.Column> _primaryKeys;
		private readonly string _deleteQuery;
		private readonly List<object> _parameter;
		private readonly StringBuilder _builder = new StringBuilder();
		private int _itemCount;

		public SqlStreamedDeleteCompositePrimaryKey(SQLiteAsyncConnectionExt connection, int maxParameterCount = 999)
		{
			_connection = SimpleContracts.NotNull(connection);
			_mapping = connection.GetMapping<T>();
			_primaryKeys = _mapping.Columns.Where(c => c.IsPK).ToList();
			SimpleContracts.Requires(_primaryKeys.Count > 1, "Need multiple Primary Keys!");
			// Integer division keeps each statement within the parameter limit: with 999 and 3 key
			// columns, 333 items make 999 parameters. The floor of 1 still allows single-item
			// batches when there are more key columns than the limit.
			_batchSize = System.Math.Max(maxParameterCount / _primaryKeys.Count, 1);
			_deleteQuery = BuildDeleteQuery(_mapping);
			_parameter = new List<object>(_batchSize*_primaryKeys.Count);
		}

		private static string BuildDeleteQuery(TableMapping mapping) =>
			$"delete from {mapping.TableName} where ";

		/// <inheritdoc />
		public Task Push(T item)
		{
			// Values are appended in _primaryKeys order, which matches the placeholder order that
			// Flush generates.
			_parameter.AddRange(_primaryKeys.Select(c => c.GetValue(item)));
			_itemCount++;
			return _itemCount >= _batchSize ? Flush() : TaskCompat.CompletedTask;
		}

		/// <inheritdoc />
		public async Task Flush()
		{
			if (_itemCount == 0) return;

			_builder.Length = 0;
			_builder.Append("(");
			foreach (var primaryKey in _primaryKeys)
				_builder.Append('"').Append(primaryKey.Name).Append("\"=? and ");
			// Drops the trailing " and " (5 characters) after the last key column.
			_builder.Length -= 5;
			_builder.Append(")or");
			string predicate = _builder.ToString();
			_builder.Length = 0;
			_builder.Insert(0, predicate, _itemCount);
			// Removes the trailing "or". For 2 rows with key columns a and b, the where clause
			// becomes "("a"=? and "b"=?)or("a"=? and "b"=?)".
			_builder.Length -= 2;
			await _connection.ExecuteAsync(_deleteQuery + _builder.ToString(), _parameter.ToArray()).AnyContext();
			_parameter.Clear();
			// These are reset only after ExecuteAsync succeeds; if it throws, the pending keys
			// remain and the next Flush sends them again.
			_itemCount = 0;
		}
	}
}
