/*
 * Schema manager for the staff database, built on the base SchemaManager from a set of model types
 * or an assembly and an optional target version. Create awaits the base creation first and then
 * adds the questionnaire tables through the connection's synchronous handle.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Extensions;
using Prinonor.Common.Sqlite.Schema;
using Prinonor.Common.Extensions;
using AlsaNix.Core.Models.Database.User.Questionnaire;

namespace AlsaNix.Core.DatabaseMigration.Staff
{
	public class StaffSchemaManager : SchemaManager
	{
		public StaffSchemaManager(IEnumerable<System.Type> modelTypes, uint targetSchemaVersion = 0)
			: base(modelTypes, targetSchemaVersion)
		{
		}

		public StaffSchemaManager(Assembly referenceAssembly, uint targetSchemaVersion = 0) : base(referenceAssembly,
			targetSchemaVersion)
		{
		}

		public override async Task Create(SQLiteAsyncConnectionExt connection)
		{
			await base.Create(connection).AnyContext();
			CreateTables(connection);
		}

		static void CreateTables(SQLiteAsyncConnectionExt connection)
		{
			var conn = connection.SynchronousConnection;

			// Question gets a table with a composite primary key, while Answer gets an ordinary
			// CreateTable.
			conn.CreateCompositePrimaryKeyTable<Question>();
			conn.CreateTable<Answer>();
		}
	}
}
