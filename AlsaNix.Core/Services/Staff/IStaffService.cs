/*
 * Staff access: checks a staff id against a backend and authenticates id and password into a
 * DbActiveStaff that Login takes. It also logs out, reads the current user with a Try variant, and
 * loads staff and login data.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using AlsaNix.Core.Models.Database;
using AlsaNix.Core.Models.Database.Main;
using AlsaNix.Core.Models.Network;

namespace AlsaNix.Core.Services.Staff
{
	public interface IStaffService
	{
		Task<bool> CheckForStaff(BackendData backend, string staffId);
		Task<DbActiveStaff> Authenticate(string staffId, string password);
		Task Login(DbActiveStaff activeStaff);
		Task Logout();
		Task<ActiveStaff> GetCurrentUser();
		Task<ActiveStaff> TryGetCurrentUser();
		Task<Personal> GetStaffById(long id);
		Task<Dictionary<long, DbActiveStaff>> LoadLoginData();
	}
}
