using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SQLite;

namespace Prinonor.Common.Sqlite.Database
{
	/// <summary>
	/// Asynchronous counterpart of <see cref="TableQuery{T}"/>. Building the query runs at once,
	/// reading it runs locked on the thread pool like every <see cref="SQLiteAsyncConnection"/> call.
	/// </summary>
	public class AsyncTableQuery<T> where T : new()
	{
		private readonly TableQuery<T> _query;
		private readonly SQLiteConnectionWithLock _connection;

		internal AsyncTableQuery(TableQuery<T> query, SQLiteConnectionWithLock connection)
		{
			_query = query;
			_connection = connection;
		}

		public AsyncTableQuery<T> Where(Expression<Func<T, bool>> predicate) => new AsyncTableQuery<T>(_query.Where(predicate), _connection);

		public AsyncTableQuery<T> OrderByDescending<TValue>(Expression<Func<T, TValue>> orderExpression) =>
			new AsyncTableQuery<T>(_query.OrderByDescending(orderExpression), _connection);

		public Task<List<T>> ToListAsync() => SQLiteAsyncConnection.RunLocked(_connection, () => _query.ToList());

		/// <summary>
		/// Returns the first row, or null when the query has none.
		/// </summary>
		public Task<T> FirstOrDefaultAsync() => SQLiteAsyncConnection.RunLocked(_connection, () => _query.FirstOrDefault());
	}
}
