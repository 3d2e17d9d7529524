/*
 * Stores, checks, retrieves and clears a password kept together with a staff id.
 */
namespace AlsaNix.Core.Services.Password
{
	public interface IPasswordService
	{
		string RetrievePassword();
		void StorePassword(string password, string staffId);
		bool CheckPasswordAndStaffId(string password, string staffId);
		void ClearPassword();
	}
}
