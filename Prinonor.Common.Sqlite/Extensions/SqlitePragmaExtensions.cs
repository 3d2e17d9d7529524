using System.Threading.Tasks;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Exceptions;

namespace Prinonor.Common.Sqlite.Extensions
{
    public static class SqlitePragmaExtensions
    {
        /// <summary>
        /// Gets a pragma from the target SQLite connection
        /// </summary>
        /// <param name="connection">Connection to use</param>
        /// <param name="pragma">Pragma name</param>
        /// <typeparam name="T">Return type of the pragma</typeparam>
        /// <exception cref="PragmaException">When an error occurs in getting the pragma</exception>
        public static async Task<T> GetPragma<T>(this SQLiteAsyncConnection connection, string pragma) {
            // Preconditions
            SimpleContracts.RequiresNotNull(connection, "connection");
            SimpleContracts.RequiresNotNull(pragma, "pragma");

            // Try to get it
            T result;
            try {
                result = await connection.ExecuteScalarAsync<T>($"pragma {pragma}");
            }
            catch (SQLite.SQLiteException ex) {
                // Only SQLiteException is wrapped. Other exceptions pass through unchanged.
                throw new PragmaException($"Failed to get pragma {pragma}", ex);
            }

            return result;
        }

        /// <summary>
        /// Sets a pragma on the target SQLite connection
        /// </summary>
        /// <param name="connection">Connection to use</param>
        /// <param name="pragma">Pragma name</param>
        /// <param name="value">Pragma value</param>
        /// <typeparam name="T">Type of the pragma to set</typeparam>
        /// <exception cref="PragmaException">When an error occurs in setting the pragma</exception>
        public static async Task SetPragma<T>(this SQLiteAsyncConnection connection, string pragma, T value) {
            // Preconditions
            SimpleContracts.RequiresNotNull(connection, "connection");
            SimpleContracts.RequiresNotNull(pragma, "pragma");
            // The value is written into the SQL text through its ToString. A null value is
            // rejected before any statement runs.
            SimpleContracts.RequiresNotNull(value, "value");
            // Try to set it
            try {
                T result = await connection.ExecuteScalarAsync<T>($"pragma {pragma} = {value}");
                //     ^--- This is necessary for pragmas that actually return the set value that must be unwrapped (like wal_checkpoint)
            }
            catch (SQLite.SQLiteException ex) {
                throw new PragmaException($"Failed to set pragma {pragma} to {value}", ex);
            }
        }
    }
}
