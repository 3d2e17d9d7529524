using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Threading;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Prinonor.Common.Sqlite.Utils.Batch
{
	/// <summary>
	/// Streams a list of elements to a target model (table based on the passed
	/// generic type). Elements are only pushed into the table after a
	/// defined amount of batches is reached. 
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public class SqlStreamedInsert<T> : IStreamedSqlOperation<T>
	{
		private readonly SQLiteAsyncConnectionExt _connection;
		private readonly TableMapping _mapping;
		private readonly TableMapping.Column[] _columns;
		private readonly int _itemsPerBatch;
		private readonly int _parameterPerItem;
		private readonly List<object> _parameter;
		private readonly string _insertQuery;
		private readonly StringBuilder _builder = new StringBuilder();
		private int _itemCount;

		/// <summary>
		/// Create a new SqlStreamedInsert instance.
		/// </summary>
		/// <param name="connection">SQLite connection to be used</param>
		/// <param name="insertType">
		/// Type of insert, i.e. whether or not the data should be replaced
		/// </param>
		/// <param name="maxParameterCount">
		/// Maximum amount of parameters per batch for inserting data
		/// </param>
		public SqlStreamedInsert(SQLiteAsyncConnectionExt connection, InsertType insertType, int maxParameterCount = 999) :
			this(connection, insertType, typeof(T), maxParameterCount)
		{
		}

		/// <summary>
		/// Create a new SqlStreamedInsert instance.
		/// </summary>
		/// <param name="connection">SQLite connection to be used</param>
		/// <param name="insertType">
		/// Type of insert, i.e. whether or not the data should be replaced
		/// </param>
		/// <param name="tableType">
		/// Target model type to be inserted into
		/// </param>
		/// <param name="maxParameterCount">
		/// Maximum amount of parameters per batch for inserting data
		/// </param>
		public SqlStreamedInsert(SQLiteAsyncConnectionExt connection, InsertType insertType, Type tableType, int maxParameterCount = 999)
		{
			_connection = SimpleContracts.NotNull(connection);
			_mapping = connection.GetMapping(tableType);
			// The column set depends on insertType. The plain insert set can leave out columns,
			// such as an auto-increment key, that the replace set includes.
			_columns = insertType == InsertType.Insert ? _mapping.InsertColumns : _mapping.InsertOrReplaceColumns;
			var columnCount = _columns.Length;
			SimpleContracts.Requires(columnCount > 0, $"Type {tableType.Name} has no colums to insert!");
			// Whole rows must fit in the parameter limit. With 999 parameters and 10 columns, a
			// batch holds 99 rows. If there are more columns than the limit, each batch still
			// holds one row.
			_itemsPerBatch = System.Math.Max(maxParameterCount / columnCount, 1);
			_parameterPerItem = columnCount;
			_parameter = new List<object>(_itemsPerBatch * columnCount);
			_insertQuery = BuildInsertQuery(_mapping, _columns, insertType);
		}

		private static string BuildInsertQuery(TableMapping mapping, TableMapping.Column[] columns, InsertType insertType)
		{
			var columnNames = string.Join(",", columns.Select(c => "\"" + c.Name + "\""));
			return $"{(insertType == InsertType.Insert ? "insert" : "insert or replace")} into {mapping.TableName}({columnNames}) values";
		}

		/// <inheritdoc />
		public Task Push(T item)
		{
			_itemCount++;
			_parameter.AddRange(_columns.Select(c => c.GetValue(item)));
			return _itemCount >= _itemsPerBatch ? Flush() : TaskCompat.CompletedTask;
		}

		/// <inheritdoc />
		public async Task Flush()
		{
			if (_itemCount == 0) return;

			_builder.Length = 0;
			_builder.Append('(');
			// Builds one "(?,?,...)," group per row. For 3 columns this is "(?,?,?),".
			_builder.Insert(1, "?,", _parameterPerItem);
			_builder.Length--;
			_builder.Append("),");
			var batchTemplate = _builder.ToString();
			_builder.Length = 0;
			_builder.Insert(0, batchTemplate, _itemCount);
			// Trims the comma after the last group, so 2 rows of 2 columns give
			// "values(?,?),(?,?)".
			_builder.Length--;
			await _connection.ExecuteAsync(_insertQuery + _builder.ToString(), _parameter.ToArray()).AnyContext();
			_parameter.Clear();
			// The row count is reset only after a successful execute, so parameters and row count
			// always stay in step.
			_itemCount = 0;
		}
	}
}
