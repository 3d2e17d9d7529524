using System.Threading.Tasks;
using AlsaNix.Core.Services;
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
	}
}
