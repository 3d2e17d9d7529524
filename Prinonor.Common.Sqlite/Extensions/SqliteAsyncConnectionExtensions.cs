using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Prinonor.Common.Sqlite.Database;

namespace Prinonor.Common.Sqlite.Extensions
{
    public static class SqliteAsyncConnectionExtensions
    {
        /// <summary>
        /// Get all entities of a certain type, applying a filter if provided.
        /// </summary>
        /// <typeparam name="T">The target type of entities to retrieve</typeparam>
        /// <param name="connection">Connection to use</param>
        /// <param name="filter">Optional filter</param>
        public static Task<List<T>> GetAllAsync<T>(this SQLiteAsyncConnection connection, Expression<Func<T, bool>> filter = null) where T : new() {
            // Without a filter, every row of the mapped table is returned.
            var table = connection.Table<T>();
            if (filter != null)
                table = table.Where(filter);
            return table.ToListAsync();
        }
    }
}
