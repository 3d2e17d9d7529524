/*
 * Runs the staff login screen: the user enters a numeric staff ID and a password.
 * InitViewModelAsync loads locally stored staff data keyed by ID and prefills the most recently
 * logged-in staff member. Each ID change refreshes StaffName from that data. Login checks the
 * fields, authenticates through the staff service, stores the password and then calls
 * OnLoginSuccessful, which records the login and opens sync in OnLogin state. Subclasses replace
 * the success and failure hooks while reusing StoreAuthentication.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Prinonor.Common.Debugging;
using Prinonor.Common.Extensions;
using Prinonor.Common.Types.DeviceInfo;
using Prinonor.Common;
using System.Linq;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.FieldBinding;
using MvvmCross.ViewModels;
using AlsaNix.Core.Commands;
using AlsaNix.Core.Exceptions;
using AlsaNix.Core.Models.Database.Main;
using AlsaNix.Core.Services;
using AlsaNix.Core.Services.Password;
using AlsaNix.Core.Services.Settings;
using AlsaNix.Core.Services.Staff;
using AlsaNix.Core.ViewModels.Base;

namespace AlsaNix.Core.ViewModels
{
	public class StaffLoginViewModel : BaseViewModel, IMvxViewModel<string>
	{
		protected readonly  IMvxNavigationService      _navigationService;
		private readonly    IDeviceInfoProvider        _deviceInfoProvider;
		private readonly 	ICompanyRegistrationService _companyRegistrationService;
		private readonly    IStaffService              _staffService;
		protected readonly  IPasswordService           _passwordService;
		private readonly    IAppSettingsService        _appSettingsService;

		/// <summary>
		/// Null until InitViewModelAsync has loaded it, so GetStaffName checks for null before
		/// using it.
		/// </summary>
		private Dictionary<long, DbActiveStaff> _staffData;

		public readonly INC<string> StaffId       = new NC<string>();
		/// <summary>
		/// Starts visible; the popup subclass hides it.
		/// </summary>
		public readonly INC<bool>   StaffIdVisible= new NC<bool>(true);
		public readonly INC<string> StaffName     = new NC<string>();
		public readonly INC<string> Password      = new NC<string>();
		public readonly INC<string> ErrorText     = new NC<string>();
		public readonly INC<bool>   IsLoading     = new NC<bool>();


		public StaffLoginViewModel(IMvxNavigationService navigationService, IDeviceInfoProvider deviceInfoProvider, ICompanyRegistrationService companyRegistrationService, IStaffService staffService, IPasswordService passwordService, IAppSettingsService appSettingsService)
		{
			_navigationService = navigationService.NotNull(nameof(navigationService));
			_deviceInfoProvider = deviceInfoProvider.NotNull(nameof(deviceInfoProvider));
			_companyRegistrationService	= companyRegistrationService.NotNull(nameof(companyRegistrationService));
			_staffService = staffService.NotNull(nameof(staffService));
			_passwordService = passwordService.NotNull(nameof(passwordService));
			_appSettingsService = appSettingsService.NotNull(nameof(appSettingsService));

			// Subscribing here makes StaffName follow every StaffId change, including values set
			// by Prepare and by the prefill.
			StaffId.Changed += StaffId_Changed;
		}

		#region -- Commands --

		public string StaffIdHint => TextSource.GetText(Tooltips.LoginUserIdHint);
		public string StaffNameHint => TextSource.GetText(Tooltips.LoginUserNameHint);
		public string PasswordHint => TextSource.GetText(Tooltips.LoginPasswordHint);
		public string LoginText => TextSource.GetText(Tooltips.LoginLoginButton);

		/// <summary>
		/// If Version is null, the result is the label followed by a trailing space.
		/// </summary>
		public string VersionText => TextSource.GetText(Tooltips.LoginVersion) + " " + _deviceInfoProvider.Version?.ToString();

		public IMvxAsyncCommand LoginCommand =>
			new TallevioAsyncCommand(Login);

		#endregion

		#region -- Overrides --

		protected override async Task InitViewModelAsync()
		{
			await base.InitViewModelAsync().AnyContext();
			
			// The dictionary is keyed by numeric staff ID, which GetStaffName uses for lookups.
			_staffData = await _staffService.LoadLoginData().AnyContext();
            DbActiveStaff lastActiveStaff = GetLastLogin();
            if (lastActiveStaff != null && string.IsNullOrEmpty(StaffId.Value))
            {
                // Pre-fills the staff who logged in most recently unless an ID was set earlier
                // through Prepare.
                StaffId.Value = lastActiveStaff.StaffId.ToString();
            }
		}
		
		#endregion
		
		#region -- Public methods --

		public void Prepare(string staffId)
		{
			StaffId.Value = staffId;
		}

		private DbActiveStaff GetLastLogin()
		{
			// With no stored staff, this returns null, so no prefill happens.
			if (_staffData.Values.Count == 0)
				return null;
			
			// Chooses the entry with the greatest LastLogin value.
			return _staffData.Values.MaxBy(staff => staff.LastLogin);
		}

		private void StaffId_Changed(object sender, EventArgs e)
		{
			StaffName.Value = GetStaffName(StaffId.Value);
		}

		private string GetStaffName(string staffIdString)
		{
			// For example, "42" parses to 42, and if that key exists its display name is returned.
			// Non-numeric text, an unknown ID or data not yet loaded all fall through to the
			// unknown-ID text.
			if (long.TryParse(staffIdString, out long staffId) && _staffData != null && _staffData.TryGetValue(staffId, out DbActiveStaff staff))
			{
				return staff.DisplayName;
			}

			return TextSource.GetText(Tooltips.LoginIdUnknown);
		}

		#endregion

		#region -- Private methods --


		private async Task Login()
		{
			// Whitespace-only input counts as empty, so the error text is shown and no service
			// call is made.
			if (!AreAllFieldsFilled())
			{
                ErrorText.Value = TextSource.GetText(Tooltips.LoginNoInput);
				return;
            }

			// Both values are captured before the first await, so edits made during the attempt do
			// not change what is authenticated.
			string password = Password.Value;
			string staffId = StaffId.Value;
			
			// Any error from a previous attempt is cleared before retrying.
			ErrorText.Value = string.Empty;
            IsLoading.Value = true;
            
			try
			{
                DbActiveStaff activeStaff = await LoginStaff(staffId, password).AnyContext();

                await OnLoginSuccessful(activeStaff).AnyContext();
            }
			catch(Exception e)
			{
				OnLoginFailed(e);
				// The exception is rethrown after the hook has set the error text, so it still
				// propagates out of the command.
				throw;
			}
            finally
            {
                // IsLoading is reset on both success and failure.
                IsLoading.Value = false;
			}
        }

		public bool AreAllFieldsFilled()
		{
			return !string.IsNullOrWhiteSpace(Password.Value) &&
			       !string.IsNullOrWhiteSpace(StaffId.Value);
		}

		private async Task<DbActiveStaff> LoginStaff(string staffId, string password)
		{
			Logger.Info($"Authenticating {staffId}...");
                        
            DbActiveStaff activeStaff = await _staffService.Authenticate(staffId, password).AnyContext();

			 // The password is stored only after Authenticate has returned, so if authentication
			 // throws, nothing is stored.
			 _passwordService.StorePassword(password, staffId);
			
			Logger.Info($"{staffId} authenticated as {activeStaff.DisplayName}.");

			return activeStaff;

		}

		/// <summary>
		/// By default, this records the login and then opens sync. The popup subclass overrides it
		/// to close with a result instead.
		/// </summary>
		protected virtual async Task OnLoginSuccessful(DbActiveStaff activeStaff)
		{
			await StoreAuthentication(activeStaff).AnyContext();

			SyncViewModel.Parameter parameter = new SyncViewModel.Parameter { State = SyncViewModel.State.OnLogin };
			await _navigationService.Navigate<SyncViewModel, SyncViewModel.Parameter>(parameter).AnyContext();
		}

		protected virtual void OnLoginFailed(Exception e)
		{
			// The shown message is looked up from the error key that ErrorLogger derives from the
			// exception.
			ErrorText.Value = TextSource.GetText(ErrorLogger.GetErrorKey(e));
		}

		/// <summary>
		/// Shared by both success paths. It persists the authenticated staff member through the
		/// staff service's Login.
		/// </summary>
		protected async Task StoreAuthentication(DbActiveStaff activeStaff)
		{
			Logger.Info($"Storing authenticating for {activeStaff.StaffId}...");
			await _staffService.Login(activeStaff).AnyContext();
			Logger.Info("Authentication stored.");
		}

		#endregion
		
	}
}
