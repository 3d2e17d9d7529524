using AlsaNix.Core.Services.Database;

namespace AlsaNix.Core.Services
{
	/// <summary>
	/// The signed-in staff member together with the open connection to that user's database. An
	/// instance made with the parameterless constructor is the "nobody is logged in" placeholder.
	/// </summary>
	public class ActiveStaff
	{
		/// <summary>
		/// Empty placeholder; IsValid is false.
		/// </summary>
		public ActiveStaff()
		{
		}

		public ActiveStaff(long staffId, string displayName, string accessToken, DbConnection connection)
		{
			StaffId = staffId;
			DisplayName = displayName;
			AccessToken = accessToken;
			Connection = connection;
		}

		public long? StaffId { get; }

		public string DisplayName { get; }

		public string AccessToken { get; }

		public DbConnection Connection { get; }

		/// <summary>
		/// Only an instance with a staff id stands for a logged-in user.
		/// </summary>
		public bool IsValid => StaffId.HasValue;
	}
}
