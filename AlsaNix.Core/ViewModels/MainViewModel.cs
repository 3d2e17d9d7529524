/*
 * Hosts the main screen. The first time its view appears, it opens patient selection on top of
 * itself. Its logout command asks the user to confirm before navigating to the sync screen in
 * logout state. The _restoreView flag is set in the constructor and cleared on that first
 * appearance, so patient selection is pushed only once per instance.
 */
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.Common.Extensions;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using AlsaNix.Core.Commands;
using AlsaNix.Core.Services.Popup;
using AlsaNix.Core.Services.Staff;
using AlsaNix.Core.ViewModels.Base;

namespace AlsaNix.Core.ViewModels
{
    public class MainViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IStaffService         _staffService;
        private readonly IPopupService         _popupService;
        /// <summary>
        /// True until the first ViewAppeared. It keeps later appearances, such as returning from
        /// patient selection, from opening that screen again.
        /// </summary>
        private          bool                  _restoreView;

        public MainViewModel(IMvxNavigationService navigationService, IStaffService staffService,
                             IPopupService popupService)
        {
            _navigationService = navigationService.NotNull(nameof(navigationService));
            _staffService      = staffService.NotNull(nameof(staffService));
            _popupService      = popupService.NotNull(nameof(popupService));

            _restoreView = true;
        }

        #region -- Commands --

        /// <summary>
        /// Each read of the property builds a new command instance around Logout.
        /// </summary>
        public IMvxAsyncCommand LogoutCommand =>
            new TallevioAsyncCommand(Logout);

        #endregion

        #region -- Private methods --

        private async Task Logout()
        {
            AlertResult logoutResult = await _popupService.Alert(
               TextSource.GetText(Tooltips.MainSettingsLogout), 
               TextSource.GetText(Tooltips.LogoutWarningMessage), 
               TextSource.GetText(Tooltips.DialogYes), 
               TextSource.GetText(Tooltips.DialogNo)).AnyContext();

            // Only an explicit Yes logs out. Any other alert result leaves the user on this
            // screen.
            if (logoutResult == AlertResult.Yes)
            {
                SyncViewModel.Parameter parameter = new SyncViewModel.Parameter {State = SyncViewModel.State.OnLogout};
                await _navigationService.Navigate<SyncViewModel, SyncViewModel.Parameter>(parameter).AnyContext();
            }
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();

			if (_restoreView)
			{
				// The flag is cleared before navigating, so the navigation starts at most once
				// even if the view appears again while it is still running.
				_restoreView = false;
				// ViewAppeared returns void, so the navigation task is started without being
				// awaited.
				_navigationService.Navigate<PatientSelectionViewModel>().FireAndForget();
			}
		}

		#endregion
	}
}
