using Prinonor.Common.Sqlite.Database;

namespace Prinonor.Common.Sqlite
{
    /// <summary>
    /// Hands out connections by label, with MainConnection as a shorthand for the main one.
    /// </summary>
    public interface IDatabaseProvider
    {
        /// <summary>
        /// Access to the main connection (shorthand for <see cref="GetConnectionByLabel"/>).
        /// </summary>
        SQLiteAsyncConnectionExt MainConnection { get; }

        /// <summary>
        /// Retrieves a database connection using a given label. 
        /// </summary>
        /// <param name="connectionLabel">Label of the connection to retrieve. If none provided, the main connection is returned.</param>
        SQLiteAsyncConnectionExt GetConnectionByLabel(string connectionLabel);
    }
}
