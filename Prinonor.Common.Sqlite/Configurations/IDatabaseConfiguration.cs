using Prinonor.Common.Sqlite.Database;

namespace Prinonor.Common.Sqlite.Configurations
{
    /// <summary>
    /// Configuration file, to allow to build connections using labels instead of providing directly
    /// paths or <see cref="SQLiteAsyncConnection"/>s everywhere.
    /// </summary>
    public interface IDatabaseConfiguration
    {
        /// <summary>
        /// Path of the base folder of the database
        /// </summary>
        string DatabaseBasePath { get; }

        /// <summary>
        /// The filename for the database that is associated to a given label
        /// </summary>
        /// <param name="label">Label to get the filename of</param>
        /// <returns>The filename of the database that is to be used for that label</returns>
        string DatabaseFilename(string label);
    }
}
