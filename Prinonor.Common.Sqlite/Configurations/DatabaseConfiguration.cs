/*
 * Maps a database label to a filename under a base path. A label found in the private map returns
 * its stored name. Any other label has its filename built from the label itself.
 */
using System.Collections.Generic;

namespace Prinonor.Common.Sqlite.Configurations
{
    /// <inheritdoc cref="IDatabaseConfiguration"/>
    public class DatabaseConfiguration : IDatabaseConfiguration
    {
        private readonly IDictionary<string, string> _labelFilenameMap = new Dictionary<string, string>();

        /// <param name="databaseBasePath">Base path where the databases are located</param>
        public DatabaseConfiguration(string databaseBasePath) {
            this.DatabaseBasePath = databaseBasePath;
        }

        /// <inheritdoc />
        public virtual string DatabaseBasePath { get; set; }

        /// <inheritdoc />
        public virtual string DatabaseFilename(string label) {
            if (this._labelFilenameMap.ContainsKey(label))
                return this._labelFilenameMap[label];
            return this.FormattedDatabaseFilename(label);
        }

        /// <summary>
        /// The label is lowercased with the invariant culture and ".db" is appended, so "Main" and
        /// "MAIN" both give "main.db".
        /// </summary>
        protected string FormattedDatabaseFilename(string label) => $"{label.ToLowerInvariant()}.db";
    }
}
