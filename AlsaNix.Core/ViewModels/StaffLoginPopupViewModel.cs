/*
 * Shows the staff login as a popup when login has expired, and hands a Result back to whoever
 * navigated to it. On success, it closes itself with LoggedIn, where the base login navigates on
 * to sync. It hides the staff ID field and, once base initialisation is done, submits the login
 * automatically if ID and password are both already filled. A failed login also clears the stored
 * password. Finishing the view without a result cancels the pending completion.
 */
using System;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.Common.Types.DeviceInfo;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using AlsaNix.Core.Models.Database.Main;
using AlsaNix.Core.Services;
using AlsaNix.Core.Services.Password;
using AlsaNix.Core.Services.Settings;
using AlsaNix.Core.Services.Staff;

namespace AlsaNix.Core.ViewModels
{
	public class StaffLoginPopupViewModel : StaffLoginViewModel, IMvxViewModelResult<StaffLoginPopupViewModel.Result>
	{
		public StaffLoginPopupViewModel(
			IMvxNavigationService     navigationService, 
			IDeviceInfoProvider       deviceInfoProvider, 
			ICompanyRegistrationService companyRegistrationService,
			IStaffService             staffService, 
			IPasswordService          passwordService, 
			IAppSettingsService       appSettingsService) 
			: base(navigationService, deviceInfoProvider, companyRegistrationService, staffService, passwordService, appSettingsService)
		{ }
		
		/// <summary>
		/// The completion behind the caller's awaited navigation result, as used by MvvmCross
		/// result view models.
		/// </summary>
		public TaskCompletionSource<object> CloseCompletionSource { get; set; }

		public enum Result
		{
			None,
			LoggedIn,
			Cancelled
		}
		

		public override void Prepare()
		{
			base.Prepare();

			// The ID field is hidden, so the ID comes from Prepare(string) or the last-login
			// prefill.
			StaffIdVisible.Value = false;
			Title                = TextSource.GetText(Tooltips.LoginExpired);
		}
		
		public override void ViewAppeared()
		{
			base.ViewAppeared();

			// ContinueWith waits for InitializeTask, after which login data is loaded and StaffId
			// may be prefilled. Without continuation options, it runs whether initialisation
			// succeeded or failed.
			InitializeTask.Task.ContinueWith(_ =>
			{
				if (AreAllFieldsFilled())
				{
					LoginCommand.Execute();
				}
			});

		}

		public override void ViewDestroy(bool viewFinishing = true)
		{
			// Cancels the pending completion when the view is finished before a result was set, so
			// an awaiting caller is not left waiting; a view that is only recreated keeps it pending.
			if (viewFinishing && CloseCompletionSource != null && !CloseCompletionSource.Task.IsCompleted && !CloseCompletionSource.Task.IsFaulted)
			{
				CloseCompletionSource?.TrySetCanceled();
			}

			base.ViewDestroy(viewFinishing);
		}
		
		protected override async Task OnLoginSuccessful(DbActiveStaff activeStaff)
		{
			await StoreAuthentication(activeStaff).AnyContext();

			// Closing with LoggedIn delivers the result to the caller instead of navigating to
			// sync.
			await _navigationService.Close(this, Result.LoggedIn).AnyContext();

		}

		protected override void OnLoginFailed(Exception e)
		{
			base.OnLoginFailed(e);

			// The password is cleared after any failure, including one in StoreAuthentication
			// after LoginStaff has already stored it.
			_passwordService.ClearPassword();
		}
	}
}
