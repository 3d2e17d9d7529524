using System.Collections.Generic;
using SQLite;

namespace Prinonor.Common.Sqlite.Extensions
{
    // This class is waiting for SQLite.net to expose them properly
    // https://github.com/praeclarum/sqlite-net/blob/master/src/SQLite.cs#L2594
    internal class IndexInfo
    {
        /// <summary>
        /// This can only be set. The name is also the dictionary key used when building indexes.
        /// </summary>
        public string IndexName { private get; set; }
        public string TableName { get; set; }
        public bool Unique { get; set; }
        public List<IndexedColumn> Columns { get; set; }
    }
}
