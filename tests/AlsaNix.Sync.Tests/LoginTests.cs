using System.Linq;
using System.Threading.Tasks;
using AlsaNix.Core.Services;
using AlsaNix.Core.Services.Staff;
using AlsaNix.Core.ViewModels;
using Xamarin.Essentials;
using Xunit;

namespace AlsaNix.Sync.Tests
{
	public class LoginTests
	{
		[Fact]
		public async Task CompanyLogin_StoresTheBackendOnlyForAKnownCompanyAndStaffId()
		{
			using var app = new BackendApp();
			var registration = app.Get<ICompanyRegistrationService>();

			Assert.Equal(app.Text("dialog_config_failure"), (await app.RegisterCompany(staffId: " ")).ErrorText.Value);
			Assert.Empty(app.Network.Requests);
			Assert.Equal(app.Text("error_staffunknown"), (await app.RegisterCompany(staffId: "9999")).ErrorText.Value);
			Assert.Equal(app.Text("error_server"), (await app.RegisterCompany("1234")).ErrorText.Value);
			Assert.Null(await registration.GetLocalBackend());
			Assert.Empty(app.Presenter.Log);

			var registered = await app.RegisterCompany();

			Assert.Equal(("", false), (registered.ErrorText.Value, registered.IsLoading.Value));
			Assert.Equal(app.Server.BackendUrl, (await registration.GetLocalBackend()).Url);
			Assert.Equal(new[] { "show StaffLoginViewModel" }, app.Presenter.Log);
			Assert.Equal("1001", app.Presenter.Last<StaffLoginViewModel>().StaffId.Value);
		}

		[Fact]
		public async Task StaffLogin_SignsInOnlineThenOfflineWithTheStoredPassword()
		{
			using var app = new BackendApp();
			await app.RegisterCompany();

			Assert.Equal(app.Text("login_noinput"), (await app.SignIn(" ")).ErrorText.Value);
			Assert.Equal(app.Text("error_unauthorized"), (await app.SignIn("falsch")).ErrorText.Value);
			Assert.DoesNotContain("show SyncViewModel", app.Presenter.Log);

			await app.SignIn();

			Assert.Contains("show SyncViewModel", app.Presenter.Log);
			var staff = await app.Get<IStaffService>().GetCurrentUser();
			Assert.Equal((1001L, "Anna Schäfer"), (staff.StaffId, staff.DisplayName));
			Assert.NotNull(app.Server.Store.FindToken(staff.AccessToken));
			await app.Presenter.Until(() => app.Presenter.Log.Contains("show MainViewModel"));

			var online = app.Network.Requests.Length;
			Connectivity.SwitchedOff = true;
			try
			{
				Assert.Equal(app.Text("error_offlineloginfailed"), (await app.SignIn("falsch")).ErrorText.Value);
				var offline = await app.SignIn();

				Assert.Equal(("", "Anna Schäfer"), (offline.ErrorText.Value, offline.StaffName.Value));
				Assert.DoesNotContain(app.Network.Requests.Skip(online), request => request.Contains("/auth"));
				Assert.Equal(2, app.Presenter.Count("show SyncViewModel"));
				await app.Presenter.Until(() => app.Presenter.Count("show MainViewModel") == 2);
			}
			finally
			{
				Connectivity.SwitchedOff = false;
			}
		}
	}
}
