using System.Threading.Tasks;
using Prinonor.Common.Sqlite.Database;

namespace Prinonor.Common.Sqlite
{
    /// <summary>
    /// Implemented by all the classes that can be reused to manage an existing database schema.
    /// </summary>
    public interface ISchemaManager
    {
        /// <summary>
        /// Recreates the schema of the database from scratch. All the existing data would be lost.
        /// </summary>
        /// <param name="connection">Connection to use to recreate the database.</param>
        Task Recreate(SQLiteAsyncConnectionExt connection);

        /// <summary>
        /// Updates the schema of the database to reach the newest version.
        /// This usually involves <c>ALTER</c> statements and not data migration.
        /// </summary>
        /// <param name="connection">Connection to use to update the database</param>
        Task Update(SQLiteAsyncConnectionExt connection);
    }
}
