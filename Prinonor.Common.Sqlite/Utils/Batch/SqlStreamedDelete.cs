using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Threading;
using SQLite;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace Prinonor.Common.Sqlite.Utils.Batch
{
	/// <summary>
	/// Streams a list of ids to a target model (table based on the passed generic type).
	/// ID is fetched from the table modle based on a given primary key. Elements are only
	/// deleted from the table after a defined amount of batches is reached. 
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public class SqlStreamedDelete<T> : IStreamedSqlOperation<T>
	{
		private readonly SQLiteAsyncConnectionExt _connection;
		private readonly TableMapping _mapping;
		private readonly int _batchSize;
		private readonly string _deleteQuery;
		private readonly StringBuilder _builder = new StringBuilder();
		private readonly List<object> _items;

		/// <summary>
		/// Create a new SqlStreamedDelete instance.
		/// </summary>
		/// <param name="connection">SQLite connection to be used</param>
		/// <param name="batchSize">Batch Size for deleting data</param>
		public SqlStreamedDelete(SQLiteAsyncConnectionExt connection, int batchSize = 999)
		{
			_connection = SimpleContracts.NotNull(connection);
			_mapping = connection.GetMapping<T>();
			// The generated query deletes by one key column, so a table without a primary key is
			// rejected here.
			SimpleContracts.RequiresNotNull(_mapping.PK, "Primary Key");
			_batchSize = batchSize;
			_deleteQuery = BuildDeleteQuery(_mapping);
			_items = new List<object>(batchSize);
		}

		private static string BuildDeleteQuery(TableMapping mapping) =>
			$"delete from {mapping.TableName} where \"{mapping.PK.Name}\" in (";

		/// <inheritdoc />
		public Task Push(T item)
		{
			_items.Add(_mapping.PK.GetValue(item));

			// When the batch fills, Push returns the flush task. Callers must await it before the
			// next Push, because the list is shared.
			return _items.Count >= _batchSize ? Flush() : TaskCompat.CompletedTask;
		}

		/// <inheritdoc />
		public async Task Flush()
		{
			var itemCount = _items.Count;
			if (itemCount == 0) return;

			_builder.Length = 0;
			// Writes one "?," per id and then trims the trailing comma. For 3 ids the result is
			// "?,?,?)".
			_builder.Insert(0, "?,", itemCount);
			_builder.Length--;
			_builder.Append(')');
			await _connection.ExecuteAsync(_deleteQuery + _builder.ToString(), _items.ToArray());
			// Cleared only after the delete succeeds. If the delete throws, the ids stay queued
			// and are sent again on the next flush.
			_items.Clear();
		}
	}
}
