/*
 * Checks the rules of company registration through BackendApp. A blank staff id fails locally with
 * the config-failure text and sends no request. An unknown company id gets the server error text,
 * stores no backend and shows no screen. After a sign-in and sync, a new registration hands its
 * staff id on to the staff login screen.
 */
using System.Threading.Tasks;
using AlsaNix.Core.Services;
using AlsaNix.Core.ViewModels;
using Xunit;

namespace AlsaNix.Core.Tests
{
	/// <summary>
	/// The rules of the company registration beside its job, which the view-level tests run.
	/// </summary>
	public class LoginRuleTests
	{
		[Fact]
		public async Task CompanyLogin_SendsNothingForABlankFieldAndStoresNoBackendForAnUnknownCompany()
		{
			using var app = new BackendApp();

			Assert.Equal(app.Text("dialog_config_failure"), (await app.RegisterCompany(staffId: " ")).ErrorText.Value);
			Assert.Empty(app.Network.Requests);
			Assert.Equal(app.Text("error_server"), (await app.RegisterCompany("1234")).ErrorText.Value);

			Assert.Null(await app.Get<ICompanyRegistrationService>().GetLocalBackend());
			Assert.Empty(app.Presenter.Log);
		}

		[Fact]
		public async Task StaffLogin_ShowsTheStaffIdThatTheRegistrationHandsOn()
		{
			using var app = new BackendApp();
			await app.SignedInAndSynced();

			await app.RegisterCompany(staffId: "1002");

			Assert.Equal("1002", (await app.Shown<StaffLoginViewModel>()).StaffId.Value);
		}
	}
}
