using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace Prinonor.Common.Sqlite.Extensions
{
    public static class SqliteConnectionExtensions
    {
        /// <summary>
        /// Create a table with a composite primary key from a given <see cref="SQLiteConnection"/> and <see cref="CreateFlags"/>.
        /// </summary>
        /// <typeparam name="T">Type to create a table for.</typeparam>
        /// <param name="connection">Connection to create table on.</param>
        /// <param name="createFlags">Optional flags allowing implicit PK and indexes based on naming conventions</param>
        public static void CreateCompositePrimaryKeyTable<T>(this SQLiteConnection connection, CreateFlags createFlags = CreateFlags.None) {
            CreateCompositePrimaryKeyTable(connection, typeof(T), createFlags);
        }

        /// <summary>
        /// Create a table with a composite primary key for a given <see cref="Type"/> and <see cref="CreateFlags" /> on a  <see cref="SQLiteConnection" />.
        /// </summary>
        /// <param name="connection">Connection to create table on.</param>
        /// <param name="ty">Type to create a table for.</param>
        /// <param name="createFlags">Optional flags allowing implicit PK and indexes based on naming conventions</param>
        public static void CreateCompositePrimaryKeyTable(this SQLiteConnection connection, Type ty, CreateFlags createFlags = CreateFlags.None) {
            TableMapping map = connection.GetMapping(ty, createFlags);
            // scan the columns for composite primary key component
            if (map.Columns.Length == 0)
                throw new Exception(string.Format("Cannot create a table without columns (does '{0}' have public properties?)", ty.FullName));
            // Only a table with no columns yet gets created. Indexes below are still created for
            // an existing table.
            if (connection.GetTableInfo(map.TableName).Count == 0) {
                bool fts3 = (createFlags & CreateFlags.FullTextSearch3) != 0;
                bool fts4 = (createFlags & CreateFlags.FullTextSearch4) != 0;
                // Column declarations lose their own "primary key" text so one table-level key
                // lists every IsPK column. With PK columns A and B, this ends ",PRIMARY
                // KEY("A","B"))". FTS flags make it a virtual table.
                var query = ("create " + (fts3 || fts4 ? "virtual " : string.Empty) + "table if not exists \"" + map.TableName + "\" "
                    + (fts3 ? "using fts3 " : fts4 ? "using fts4 " : string.Empty)
                    + "(\n" + string.Join(",\n", map.Columns.Select(p => Orm.SqlDecl(p, connection.StoreDateTimeAsTicks, connection.StoreTimeSpanAsTicks)).ToArray())).Replace("primary key", "")
                    + ",PRIMARY KEY(" + string.Join(",", map.Columns.Where(c => c.IsPK).Select(c => "\"" + c.Name + "\""))
                    + "))";
                connection.Execute(query);
            }

            Dictionary<string, IndexInfo> indexes = new Dictionary<string, IndexInfo>();
            foreach (TableMapping.Column c in map.Columns) {
                foreach (IndexedAttribute i in c.Indices) {
                    // An unnamed index is named table_column, for example "Order_Id". Columns
                    // sharing one Name build a single composite index.
                    string iname = i.Name ?? map.TableName + "_" + c.Name;
                    if (!indexes.TryGetValue(iname, out IndexInfo iinfo)) {
                        iinfo = new IndexInfo() {
                            IndexName = iname,
                            TableName = map.TableName,
                            Unique = i.Unique,
                            Columns = new List<IndexedColumn>()
                        };
                        indexes.Add(iname, iinfo);
                    }

                    // Every column of a shared index must agree on Unique with the first one seen.
                    if (i.Unique != iinfo.Unique)
                        throw new Exception("All the columns in an index must have the same value for their Unique property");

                    iinfo.Columns.Add(new IndexedColumn() {
                        Order = i.Order,
                        ColumnName = c.Name
                    });
                }
            }
            foreach (string indexName in indexes.Keys) {
                IndexInfo index = indexes[indexName];
                // Column position follows the attribute Order value, not the property order.
                string[] columns = index.Columns.OrderBy(i => i.Order).Select(i => i.ColumnName).ToArray();
                connection.CreateIndex(indexName, index.TableName, columns, index.Unique);
            }
        }
    }
}
