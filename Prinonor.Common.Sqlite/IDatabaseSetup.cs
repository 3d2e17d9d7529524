using System.Threading.Tasks;
using Prinonor.Common.Sqlite.Database;

namespace Prinonor.Common.Sqlite
{
    /// <summary>
    /// Defines the methods for creating the database connection and setting up the schema
    /// </summary>
    /// <remarks>
    /// You might have more than one implementation of this interface, based on the environment you're running on.
    /// E.g. An app would use a specific instance of <see cref="SQLiteAsyncConnection"/>, while a website would use
    /// different implementation.
    /// </remarks>
    public interface IDatabaseSetup
    {
        /// <summary>
        /// The label is optional here, as in CloseConnection and ApplySchema, which take the same
        /// label to pick the connection.
        /// </summary>
        SQLiteAsyncConnectionExt SetupConnection(string connectionLabel = null);

        void CloseConnection(string connectionLabel = null);

        /// <summary>
        /// Executes the schema manager on a the connection
        /// </summary>
        /// <param name="schema">To be used to update the schema</param>
        /// <param name="connectionLabel">Connection to be used for updating the schema</param>
        /// <returns>An asynchronous task that resolves when the update is done</returns>
        Task ApplySchema(ISchemaManager schema, string connectionLabel = null);
    }
}
