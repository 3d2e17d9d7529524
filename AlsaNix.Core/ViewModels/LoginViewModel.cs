/*
 * Chooses the first login screen each time the view appears. If the company registration service
 * returns a locally stored backend, it goes to the staff login; otherwise it goes to the company
 * login, where a backend gets stored.
 */
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.Common;
using MvvmCross.Navigation;
using AlsaNix.Core.Services;
using AlsaNix.Core.Services.Settings;
using AlsaNix.Core.ViewModels.Base;

namespace AlsaNix.Core.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IAppSettingsService _appSettingsService;
        private readonly ICompanyRegistrationService _companyRegistrationService;

        public LoginViewModel(IMvxNavigationService navigationService, IAppSettingsService appSettingsService,
                              ICompanyRegistrationService companyRegistrationService)
        {
            _navigationService = navigationService.NotNull(nameof(navigationService));
            _appSettingsService = appSettingsService.NotNull(nameof(appSettingsService));
            _companyRegistrationService = companyRegistrationService.NotNull(nameof(companyRegistrationService));
        }

        public override void ViewAppeared()
        {
            // Not awaited and repeated on every appearance, so returning to this view navigates
            // onward again.
            InitLogin().FireAndForget();
        }

        private async Task InitLogin()
        {
            var companySet = await IsCompanySet().AnyContext();

            if (companySet)
            {
                await _navigationService.Navigate<StaffLoginViewModel>().AnyContext();
            }
            else
            {
                await _navigationService.Navigate<CompanyLoginViewModel>().AnyContext();
            }
        }

        private async Task<bool> IsCompanySet()
        {

            var localBackend = await _companyRegistrationService.GetLocalBackend().AnyContext();

            // Only the presence of a stored backend is checked; its contents are not examined
            // here.
            return localBackend != null;
        }
    }
}
