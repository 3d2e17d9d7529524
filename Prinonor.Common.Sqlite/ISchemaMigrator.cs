using System;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Schema;

namespace Prinonor.Common.Sqlite
{
    /// <summary>
    /// Defines the interface of a migrator, used by the <see cref="ISchemaManager.Update"/> method
    /// to migrate the existing schema to a more recent version, preserving the data as requested by
    /// the migration
    /// </summary>
    /// <remarks>
    /// You'll want to use a separate implementation of this interface per version to allow this package
    /// to compose migrations running one after the other.
    /// </remarks>
    public interface ISchemaMigrator
    {
        /// <summary>
        /// Migrates the schema of the database between two consecutive versions
        /// </summary>
        /// <param name="connection">Connection to use to perform the migration</param>
        /// <param name="schemaManager">Schema manager with the target schema</param>
        /// <param name="fromVersion">Any version greater than zero, as no version 0
        /// of the schema is admitted. Zero is here intended as "empty database", so no migration
        /// should be run using <c>0</c> as source version</param>
        /// <param name="toVersion">Destination version</param>
        /// <param name="progress">An <see cref="IProgress{T}"/> to use to feed updates about the
        /// completed migration steps</param>
        /// <param name="cancellationToken">Token provided to allow to cancel the migration process</param>
        /// <returns>A task to await until the migration process finished</returns>
        Task Migrate(
            SQLiteAsyncConnectionExt connection,
            ISchemaManager schemaManager,
            int fromVersion, uint toVersion,
            IProgress<SchemaMigrationProgressUpdate> progress = null,
            CancellationToken cancellationToken = default(CancellationToken)
        );
    }
}
