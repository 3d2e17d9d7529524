namespace Prinonor.Common.Sqlite.Services
{
	/// <summary>
	/// Sets up, hands out and closes the database connections by label.
	/// </summary>
	public interface IDatabaseConnectionService : IDatabaseProvider, IDatabaseSetup
	{
	}
}
