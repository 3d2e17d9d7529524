using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SQLite;

namespace Prinonor.Common.Sqlite.Database
{
	/// <summary>
	/// Asynchronous access to one <see cref="SQLiteConnectionWithLock"/>. Every call runs on the
	/// thread pool while holding the connection's lock, so calls never overlap.
	/// </summary>
	public class SQLiteAsyncConnection
	{
		private readonly SQLiteConnectionWithLock _connection;

		public SQLiteAsyncConnection(SQLiteConnectionWithLock connection)
		{
			_connection = SimpleContracts.NotNull(connection, nameof(connection));
		}

		/// <summary>
		/// The wrapped synchronous connection.
		/// </summary>
		public SQLiteConnectionWithLock GetConnection() => _connection;

		/// <summary>
		/// Creates the tables of the given types that do not exist yet, and migrates the existing
		/// ones to the mapped columns.
		/// </summary>
		public Task<CreateTablesResult> CreateTablesAsync(CreateFlags createFlags = CreateFlags.None, params Type[] types) =>
			Locked(connection =>
			{
				var result = new CreateTablesResult();
				foreach (var type in types)
					result.Results[type] = (int)connection.CreateTable(type, createFlags);
				return result;
			});

		public Task<int> DropTableAsync<T>() => Locked(connection => connection.DropTable<T>());

		public Task<int> ExecuteAsync(string query, params object[] args) => Locked(connection => connection.Execute(query, args));

		public Task<T> ExecuteScalarAsync<T>(string query, params object[] args) => Locked(connection => connection.ExecuteScalar<T>(query, args));

		public Task<List<T>> QueryAsync<T>(string query, params object[] args) where T : new() => Locked(connection => connection.Query<T>(query, args));

		public Task<int> InsertAsync(object item) => Locked(connection => connection.Insert(item));

		public Task<int> InsertOrReplaceAsync(object item) => Locked(connection => connection.InsertOrReplace(item));

		public Task<int> DeleteAsync(object item) => Locked(connection => connection.Delete(item));

		/// <summary>
		/// Returns the row with the given primary key, or null when there is none.
		/// </summary>
		public Task<T> FindAsync<T>(object primaryKey) where T : new() => Locked(connection => connection.Find<T>(primaryKey));

		/// <summary>
		/// Returns the row with the given primary key and throws when there is none.
		/// </summary>
		public Task<T> GetAsync<T>(object primaryKey) where T : new() => Locked(connection => connection.Get<T>(primaryKey));

		/// <summary>
		/// Returns the first row matching the predicate and throws when there is none.
		/// </summary>
		public Task<T> GetAsync<T>(Expression<Func<T, bool>> predicate) where T : new() => Locked(connection => connection.Get(predicate));

		public AsyncTableQuery<T> Table<T>() where T : new() => new AsyncTableQuery<T>(_connection.Table<T>(), _connection);

		private Task<TResult> Locked<TResult>(Func<SQLiteConnectionWithLock, TResult> action) => RunLocked(_connection, () => action(_connection));

		internal static Task<TResult> RunLocked<TResult>(SQLiteConnectionWithLock connection, Func<TResult> action) =>
			Task.Run(() =>
			{
				using (connection.Lock())
					return action();
			});
	}
}
