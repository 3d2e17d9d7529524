/*
 * Registers the device with a company. It resolves the backend for the entered company id, checks
 * that the staff id exists on that backend, stores the backend locally and then navigates to the
 * staff login, passing the staff id. The steps run strictly in that order inside one try block, so
 * the backend is stored only after the staff check has passed. Progress is reported through
 * IsLoading, and any failure becomes a localized message in ErrorText before it is rethrown to the
 * command.
 */
using System;
using System.Threading.Tasks;
using Prinonor.Common.Debugging;
using Prinonor.Common.Extensions;
using Prinonor.Common.Mono;
using Prinonor.Common;
using Prinonor.Common.Types.DeviceInfo;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.FieldBinding;
using AlsaNix.Core.Commands;
using AlsaNix.Core.Exceptions;
using AlsaNix.Core.Models.Network;
using AlsaNix.Core.Services;
using AlsaNix.Core.Services.Staff;
using AlsaNix.Core.ViewModels.Base;

namespace AlsaNix.Core.ViewModels
{
    [Preserve(AllMembers = true)]
    public class CompanyLoginViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService     _navigationService;
        private readonly IDeviceInfoProvider       _deviceInfoProvider;
        private readonly ICompanyRegistrationService _companyRegistrationService;
        private readonly IStaffService _staffService;

        /// <summary>
        /// Bound fields; CompanyId and StaffId are read only when the login command runs.
        /// </summary>
        public readonly INC<string> CompanyId = new NC<string>();
        public readonly INC<string> StaffId   = new NC<string>();
        public readonly INC<string> ErrorText = new NC<string>();
        public readonly INC<bool>   IsLoading = new NC<bool>();

        public CompanyLoginViewModel(IMvxNavigationService     navigationService, IDeviceInfoProvider deviceInfoProvider,
                                     ICompanyRegistrationService companyRegistrationService, IStaffService staffService)
        {
            _navigationService            = navigationService           .NotNull(nameof(navigationService));
            _deviceInfoProvider           = deviceInfoProvider          .NotNull(nameof(deviceInfoProvider));
            _companyRegistrationService   = companyRegistrationService  .NotNull(nameof(companyRegistrationService));
            _staffService                 = staffService                .NotNull(nameof(staffService));
        }

        public string CompanyIdHint => TextSource.GetText("dialog_config_companyhint");
        public string StaffIdHint   => TextSource.GetText("dialog_config_staffhint");

        public string HeaderText => TextSource.GetText("dialog_config_title");
        public string SubHeaderText => TextSource.GetText("dialog_config_message");

        /// <summary>
        /// Joins the localized label and the device version with a single space between them.
        /// </summary>
        public string VersionText => TextSource.GetText("login_version")+" "+_deviceInfoProvider.Version;

        public string LoginText => TextSource.GetText("login_loginbutton");

        /// <summary>
        /// Lets the log view be opened from this screen without any registration having taken
        /// place.
        /// </summary>
        public IMvxAsyncCommand OpenLoggingViewCommand => new TallevioAsyncCommand(() => _navigationService.Navigate<LogDisplayViewModel>());

        public IMvxAsyncCommand LoginCommand => new TallevioAsyncCommand(RegisterCompany);

        private async Task RegisterCompany()
        {
            var companyId = CompanyId.Value;
            var staffId = StaffId.Value;

            // Whitespace counts as missing, so an input of "  " for either id only sets the
            // failure text; nothing is sent, and IsLoading is never raised.
            if (string.IsNullOrWhiteSpace(companyId) || string.IsNullOrWhiteSpace(staffId))
            {
                ErrorText.Value = TextSource.GetText("dialog_config_failure");
                
                return;
            }

            // Clears any message from a previous attempt before starting a new one.
            ErrorText.Value = string.Empty;
            IsLoading.Value = true;

            try
            {
                var backend = await QueryBackendForCompany(companyId).AnyContext();

                // Throws UnknownStaffException when the staff id is unknown, which skips both
                // storing and navigation.
                await CheckForStaff(backend, staffId).AnyContext();

                await StoreBackend(backend).AnyContext();

                // The staff id is handed on so the next screen receives the value that was just
                // verified.
                await _navigationService.Navigate<StaffLoginViewModel, string>(staffId).AnyContext();
            }
            catch (Exception e)
            {
                // The exception is mapped to a text key and shown, then rethrown unchanged so the
                // command also sees the failure.
                ErrorText.Value = TextSource.GetText(ErrorLogger.GetErrorKey(e));
                throw;
            }
            finally
            {
                // Runs on success and on failure alike, so the loading state never stays set after
                // an attempt.
                IsLoading.Value = false;
            }
        }

        private async Task<BackendData> QueryBackendForCompany(string companyId)
        {
            Logger.Info("Retrieving Backend for " + companyId);
            
            var backendData = await _companyRegistrationService.QueryBackendForCompany(companyId).AnyContext();
            
            Logger.Info($"Backend retrieved: {backendData}");

            return backendData;
        }

        private async Task CheckForStaff(BackendData backend, string staffId)
        {
            Logger.Info($"Checking Backend {backend} for staffId {staffId}");
            
            var exists = await _staffService.CheckForStaff(backend, staffId).AnyContext();

            if (!exists)
            {
                // The message carries both values for logging; the user sees the text chosen from
                // this exception's error key in RegisterCompany.
                throw new UnknownStaffException($"StaffId {staffId} does not exist on backend {backend}!");
            }

            Logger.Info($"StaffId {staffId} exists on backend {backend}");
        }

        private async Task StoreBackend(BackendData backend)
        {
            Logger.Info($"Storing backend {backend} locally");
            
            await _companyRegistrationService.StoreBackendLocally(backend).AnyContext();

            Logger.Info("Backend stored");

        }
    }
}
