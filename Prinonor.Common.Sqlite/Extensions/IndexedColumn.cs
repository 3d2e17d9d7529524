using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Exceptions;
using SQLite;

namespace Prinonor.Common.Sqlite.Extensions
{
    // This class is waiting for SQLite.net to expose them properly
    // https://github.com/praeclarum/sqlite-net/blob/master/src/SQLite.cs#L2581
    internal class IndexedColumn
    {
        /// <summary>
        /// Sorts the columns within one index, lowest first.
        /// </summary>
        public int Order { get; set; }
        public string ColumnName { get; set; }
    }
}
