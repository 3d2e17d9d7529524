using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Prinonor.Common.Debugging;
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Exceptions;
using Prinonor.Common.Sqlite.Extensions;
using Prinonor.Common.Sqlite.Utils;

namespace Prinonor.Common.Sqlite.Schema
{
    /// <inheritdoc cref="ISchemaManager"/>
    public class SchemaManager : ISchemaManager
    {
        /// <summary>
        /// List to use to manipulate the schema.
        /// </summary>
        protected readonly IList<Type> ModelTypes;

        public ISchemaMigrator Migrator { get; set; }

        public uint TargetSchemaVersion { get; set; }

        /// <param name="modelTypes">List of model types to manage</param>
        /// <param name="targetSchemaVersion">The schema version that this manager is designed to work with</param>
        public SchemaManager(IEnumerable<Type> modelTypes, uint targetSchemaVersion = 0) {
            SimpleContracts.RequiresNotNull(modelTypes, "modelTypes");
            // model is not null, but could already be an IList
            if (!(modelTypes is IList<Type> types))
                types = modelTypes.ToList();
            ModelTypes = types;
            TargetSchemaVersion = targetSchemaVersion;
        }

        /// <param name="referenceAssembly">An assembly to reference to discover the model types</param>
        public SchemaManager(Assembly referenceAssembly, uint targetSchemaVersion = 0) : this(ModelsDiscovery.Discover(referenceAssembly), targetSchemaVersion) { }

        /// <inheritdoc />
        public Task<int> GetDatabaseSchemaVersion(SQLiteAsyncConnectionExt connection) {
            // SQLite stores user_version in the file header, and it is 0 for a new database.
            return connection.GetPragma<int>("user_version");
        }

        /// <summary>
        /// Sets the user_version pragma of a connection.
        /// </summary>
        /// <param name="connection">The connection whose version needs to be changed</param>
        /// <param name="version">The new version to set</param>
        protected Task SetDatabaseSchemaVersion(SQLiteAsyncConnectionExt connection, uint version) {
            return connection.SetPragma("user_version", version.ToString("d"));
        }

        /// <summary>
        /// Drop must come first. Create skips tables that already exist, so reversing the order
        /// would leave the old tables in place.
        /// </summary>
        public async Task Recreate(SQLiteAsyncConnectionExt connection) {
            await Drop(connection).ConfigureAwait(false);
            await Create(connection).ConfigureAwait(false);
        }

        public async Task Update(SQLiteAsyncConnectionExt connection) {
            int currentVersion = await GetDatabaseSchemaVersion(connection).ConfigureAwait(false);
            await Update(connection, currentVersion).ConfigureAwait(false);
        }

        public async Task Update(SQLiteAsyncConnectionExt connection, int currentVersion) {
            // Version 0 means an empty database, so tables are created and no migrator runs from
            // 0.
            if (currentVersion == 0) {
                // When the schema version is 0, we assume this is a new connection, and we simply create the database
                await Create(connection).ConfigureAwait(false);
            }
            else if (TargetSchemaVersion > currentVersion) {
                // Otherwise, we try to migrate
                await Migrate(connection, currentVersion).ConfigureAwait(false);
            }
            // Eventually update the new version
            await SetDatabaseSchemaVersion(connection, TargetSchemaVersion).ConfigureAwait(false);
        }

        /// <summary>
        /// Provides the implementation for the migration.
        /// </summary>
        protected virtual Task Migrate(SQLiteAsyncConnectionExt connection, int currentVersion) {
            // Migrator was set
            if (Migrator != null)
                return Migrator.Migrate(connection, this, currentVersion, TargetSchemaVersion);

            // This is only reached for a nonzero stored version below TargetSchemaVersion while no
            // Migrator is set.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Creates all the tables in the database according to the managed model types.
        /// </summary>
        /// <param name="connection">SQLite connection to manage</param>
        public virtual Task Create(SQLiteAsyncConnectionExt connection) => this.CreateTablesForTypes(connection, ModelTypes);

        /// <summary>
        /// Creates the tables in the database for the provided types that do not exist yet.
        /// </summary>
        /// <param name="connection">SQLite connection to manage</param>
        /// <param name="types">The types to process</param>
        private async Task CreateTablesForTypes(SQLiteAsyncConnectionExt connection, IEnumerable<Type> types) {
            foreach (Type type in types) {
                Logger.Debug($"Creating table for type {type.FullName}...");
                try {
                    // This blocks on the synchronous connection to query sqlite_master before each
                    // asynchronous create.
                    if (!connection.TableExists(type)) {
                        // Existing tables are left untouched, missing ones are created as mapped by the type
                        await connection.CreateTablesAsync(SQLite.CreateFlags.None, type).ConfigureAwait(false);
                    }
                }
                catch (Exception ex) {
                    // Tables created for earlier types stay in place when a later type fails.
                    throw new MigrationException($"Unable to create table for type {type.FullName}", ex);
                }
            }
        }

        /// <summary>
        /// Drops all the tables in the database according to the managed model types.
        /// </summary>
        /// <param name="connection">SQLite connection to manage</param>
        /// <exception cref="InvalidOperationException">The current connection implementation does not expose a DropTableAsync method</exception>
        public Task Drop(SQLiteAsyncConnectionExt connection) => this.DropTablesForTypes(connection, this.ModelTypes);

        /// <summary>
        /// Drops all the tables in the database according to the provided types
        /// </summary>
        /// <param name="connection">SQLite connection to manage</param>
        /// <param name="types">The target types</param>
        /// <exception cref="InvalidOperationException">The current connection implementation does not expose a DropTableAsync method</exception>
        protected async Task DropTablesForTypes(SQLiteAsyncConnectionExt connection, IEnumerable<Type> types) {
            // This looks up a public parameterless generic DropTableAsync and closes it over each
            // model type.
            MethodInfo dropper = connection.GetType().GetRuntimeMethod("DropTableAsync", new Type[] { });
            if (dropper == null)
                throw new InvalidOperationException(
                    $"The {connection.GetType().Name} type does not implement a DropTableAsync method");

            foreach (Type t in types) {
                try {
                    // Invoke wraps errors thrown by the method itself in a
                    // TargetInvocationException. Tables dropped before a failure stay dropped.
                    await ((Task)dropper.MakeGenericMethod(t).Invoke(connection, new object[] { })).ConfigureAwait(false);
                }
                catch (Exception ex) {
                    throw new MigrationException($"Unable to drop table for type {t.FullName}", ex);
                }
            }
        }
    }
}
