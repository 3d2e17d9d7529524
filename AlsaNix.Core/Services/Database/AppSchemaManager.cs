/*
 * Builds the two schema managers that the database service applies: one for the shared main
 * database and one StaffSchemaManager for each staff user's database. Both use a PartialMigrator
 * over this assembly and target schema version 1. They are created once in the constructor and
 * exposed as read-only properties.
 */
using System;
using System.Collections.Generic;
using Prinonor.Common.Sqlite;
using Prinonor.Common.Sqlite.Schema;
using AlsaNix.Core.DatabaseMigration.Staff;
using AlsaNix.Core.Models.Database.Main;
using AlsaNix.Core.Models.Network;
using Prinonor.Common.Sqlite.Utils.SqlLogger;
using AlsaNix.Core.Models.Database;

namespace AlsaNix.Core.Services.Database
{
    public class AppSchemaManager : IAppSchemaManager
    {
        public ISchemaManager MainManager { get; }
        public ISchemaManager UserManager { get; }

        /// <summary>
        /// Each constant becomes the TargetSchemaVersion of its manager, so the main and user
        /// schemas are versioned independently.
        /// </summary>
        private const uint MainSchemaVersion = 1;
        private const uint UserSchemaVersion = 1;

        public AppSchemaManager()
        {
            MainManager = CreateMainManager();
            UserManager = CreateUserManager();
        }

        private ISchemaManager CreateMainManager()
        {
            return new SchemaManager(GetMainModelTypes(), 0)
            {
                Migrator = new PartialMigrator(typeof(AppSchemaManager).Assembly),
                TargetSchemaVersion = MainSchemaVersion
            };
        }

        /// <summary>
        /// Main database tables: app settings, SQL log entries, backend data and the active staff
        /// record.
        /// </summary>
        private static IEnumerable<Type> GetMainModelTypes()
        {
            return new List<Type>
            {
                typeof(DbAppSettings),
                typeof(SqlLogEntry),
                typeof(DbBackendData),
                typeof(DbActiveStaff)
            };
        }

        private ISchemaManager CreateUserManager()
        {
            return new StaffSchemaManager(GetUserModelTypes(), 0)
            {
                Migrator = new PartialMigrator(typeof(AppSchemaManager).Assembly),
                TargetSchemaVersion = UserSchemaVersion
            };
        }

        /// <summary>
        /// Per-staff tables: forms, contact persons, patients and personal records.
        /// </summary>
        private static IEnumerable<Type> GetUserModelTypes()
        {
            return new List<Type>
            {
                typeof(Form),
                typeof(ContactPerson),
                typeof(Models.Database.Patient),
                typeof(Personal),
            };
        }
    }
}
