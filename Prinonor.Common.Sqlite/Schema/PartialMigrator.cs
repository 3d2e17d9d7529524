using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Exceptions;
using Prinonor.Common.Types;

namespace Prinonor.Common.Sqlite.Schema
{
    /// <summary>
    /// Schema migrator that applies a migration defined across multiple partial methods tagged with the
    /// <see cref="MigrationAttribute"/>.
    /// </summary>
    public class PartialMigrator : ISchemaMigrator
    {
        /// <summary>
        /// The assemblies are scanned for types with a MigrationAttribute that also implement
        /// ISchemaMigrator.
        /// </summary>
        private readonly List<Assembly> _discoveryAssemblies;
        private readonly string _namespaceFilter;

        /// <param name="discoveryAssembly">The assembly to use to discover the migrators to use</param>
        public PartialMigrator(Assembly discoveryAssembly, string namespaceFilter = null) : this(new[] { discoveryAssembly }, namespaceFilter) {
            // Assembly is not null
            SimpleContracts.RequiresNotNull(discoveryAssembly, "discoveryAssembly");
            _discoveryAssemblies = new List<Assembly>() { discoveryAssembly };
            _namespaceFilter = namespaceFilter;
        }

        /// <param name="discoveryAssemblies">The assemblies to use to discover the migrators to use</param>
        private PartialMigrator(IEnumerable<Assembly> discoveryAssemblies, string namespaceFilter = null) {
            // Sequence is not null
            SimpleContracts.RequiresNotNull(discoveryAssemblies, "discoveryAssemblies");
            _discoveryAssemblies = discoveryAssemblies.ToList();
            // We must make sure all the sequence's items are not null
            for (int index = 0; index < _discoveryAssemblies.Count; index++) {
                if (_discoveryAssemblies[index] == null)
                    throw new ArgumentNullException($"discoveryAssemblies[{index}]");
            }
            _namespaceFilter = namespaceFilter;
        }

        /// <summary>
        /// Runs every discovered migrator in ascending target order, each starting from the version
        /// the previous one reached. The run must end exactly on toVersion.
        /// </summary>
        public async Task Migrate(SQLiteAsyncConnectionExt connection, ISchemaManager schemaManager, int fromVersion, uint toVersion, IProgress<SchemaMigrationProgressUpdate> progress = null, CancellationToken cancellationToken = default(CancellationToken)) {
            List<Type> discoveredMigrators = DiscoverMigrators(fromVersion, toVersion);
            // Use the discovered migrators to move the schema
            if (!(discoveredMigrators.Count > 0))
                throw new MigrationException($"Don't know how to migrate from {fromVersion} to {toVersion}: Found no partial migrators with a proper MigrationAttribute implementing ISchemaMigrator");

            // The same instance is reported after each step, so a receiver that keeps it sees
            // later counts, not a snapshot.
            SchemaMigrationProgressUpdate progressUpdate = null;
            if (progress != null) {
                progressUpdate = new SchemaMigrationProgressUpdate(discoveredMigrators.Count);
                progress.Report(progressUpdate);
            }

            foreach (var migratorType in discoveredMigrators) {
                // Migrators need not be consecutive. For example, from 2 to 5 with targets 4 and 5
                // runs 2→4, then 4→5.
                fromVersion = await MigratePartition(fromVersion, connection, schemaManager, cancellationToken, migratorType).AnyContext();
                progress?.Report(progressUpdate.CompleteStep());
            }
            // Both sides widen to long for the comparison. This fails when the highest discovered
            // target is below toVersion.
            if (!(fromVersion == toVersion))
                throw new MigrationException($"Don't know how to migrate from {fromVersion} to {toVersion}: Found not enough partial migrators with proper MigrationAttributes implementing ISchemaMigrator");
            cancellationToken.ThrowIfCancellationRequested();
        }

        /// <param name="migratorType">The migrator type to use</param>
        protected virtual async Task<int> MigratePartition(int currentVersion, SQLiteAsyncConnectionExt connection, ISchemaManager schemaManager, CancellationToken cancellationToken, Type migratorType) {
            // This is checked before each step, so cancelling stops between migrators and not
            // inside one.
            cancellationToken.ThrowIfCancellationRequested();
            // Determine the target version of this migration
            uint to = migratorType.FindAtrribute<MigrationAttribute>().TargetVersion;
            // Create the new instance
            ISchemaMigrator migrator = this.CreateMigrator(migratorType);
            // Use it to migrate to the next version
            try {
                // Inner migrators get no progress reporter. Any exception from them, cancellation
                // included, comes out as a MigrationException.
                await migrator.Migrate(connection, schemaManager, currentVersion, to, null, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex) {
                throw new MigrationException($"Unable to partially migrate from schema version {currentVersion} to {to} because the migrator of type {migratorType.FullName} throw an exception", ex);
            }
            // Return the reached version
            return (int)to;
        }

        /// <param name="fromVersion">The initial schema version</param>
        /// <param name="toVersion">The desired schema version</param>
        protected virtual List<Type> DiscoverMigrators(int fromVersion, uint toVersion) {
            // Under unchecked conversion a negative version wraps to a large value. For example,
            // -1 becomes 4294967295, so no migrator fits the range.
            uint from = (uint)fromVersion;
            // Determine the migrator interface type
            TypeInfo migratorInterface = typeof(ISchemaMigrator).GetTypeInfo();
            return ReflectionMagic
                .GetTypesWith<MigrationAttribute>(_discoveryAssemblies, true, delegate (TypeInfo type) {
                    // Only include classes, that are implementing the desired interface and the migration will move in the desired direction
                    if (!migratorInterface.IsAssignableFrom(type) || !IsInRange(type.GetCustomAttribute<MigrationAttribute>().TargetVersion, from, toVersion))
                        return false;
                    // if namespaceFilter is set, only accept migrators in that Namespace.
                    return this._namespaceFilter == null || type.Namespace == _namespaceFilter;
                })
                // Order the migrators by their target version
                .OrderBy(type => {
                    // OrderBy is stable, so migrators sharing a target version keep their
                    // discovery order and all of them run.
                    return type.FindAtrribute<MigrationAttribute>().TargetVersion;
                }).ToList();
        }

        /// <summary>
        /// Checks to see if a value is <c>current &gt; lower AND current &lt;= upper</c>, so that it is true when
        /// it fits <c>lower &lt; current &lt;= upper</c>
        /// </summary>
        private bool IsInRange(uint current, uint lower, uint upper) {
            // The lower bound is exclusive and the upper is inclusive. With lower 2 and upper 5,
            // targets 3, 4 and 5 pass.
            return current > lower && !(current > upper);
        }

        /// <summary>
        /// Provides the mechanism to create the instance of the migrator, before using it to migrate to the required version
        /// </summary>
        /// <param name="migratorType">The selected migrator type</param>
        protected virtual ISchemaMigrator CreateMigrator(Type migratorType) {
            // The type needs a public parameterless constructor. This call sits outside the try in
            // MigratePartition, so its failures are not wrapped.
            return (ISchemaMigrator)Activator.CreateInstance(migratorType);
        }
    }
}
