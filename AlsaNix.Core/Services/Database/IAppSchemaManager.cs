/*
 * Exposes separate schema managers for the main database and the user database.
 */
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite;

namespace AlsaNix.Core.Services.Database
{
	public interface IAppSchemaManager
	{
		ISchemaManager MainManager { get; }
		ISchemaManager UserManager { get; }
	}
}
