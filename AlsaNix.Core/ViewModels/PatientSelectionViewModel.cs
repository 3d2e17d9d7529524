/*
 * Shows a searchable patient list and leads from it to form selection, sync, the log display and
 * logout. Each change to SearchText schedules a DeferredTask built with the search delay. When it
 * runs, ExecuteSearch queries the patient service with the current text and replaces Items, unless
 * cancellation was requested in the meantime. A search also runs after initialisation and on every
 * ViewAppeared, so the list refreshes when the user returns. ViewDestroy cancels any pending
 * deferred search.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.Common.Debugging;
using Prinonor.Common.Extensions;
using Prinonor.Common.MvvmCross;
using Prinonor.Common.MvvmCross.Collections;
using Prinonor.ContentModel.Threading;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.FieldBinding;
using AlsaNix.Core.Commands;
using AlsaNix.Core.Models.Database.Projections;
using AlsaNix.Core.Services.Patient;
using AlsaNix.Core.Services.Settings;
using AlsaNix.Core.Services.Staff;
using AlsaNix.Core.ViewModels.Base;
using AlsaNix.Core.ViewModels.Questionnare;

namespace AlsaNix.Core.ViewModels
{
	public class PatientSelectionViewModel : BaseViewModel
	{
		private readonly IMvxNavigationService _navigationService;
		private readonly IPatientService      _clientService;
		private readonly IStaffService        _staffService;
		private readonly IAppSettingsService  _appSettingsService;

        /// <summary>
        /// Whole search results are swapped in through ReplaceWith instead of being added item by
        /// item.
        /// </summary>
        public readonly  MvxBatchObservableCollection<PatientListEntryProjection>   Items = new MvxBatchObservableCollection<PatientListEntryProjection>();
		public readonly  INC<string>                                 SearchText = new NC<string>();

		/// <summary>
		/// Built with ExecuteSearch as its work and Constants.PatientSearch.SearchDelay as its
		/// delay. Schedule is called on each text change and Cancel on view destruction.
		/// </summary>
		private readonly DeferredTask                                SearchTask;

        public PatientSelectionViewModel(IMvxNavigationService navigationService, IPatientService clientService, IStaffService staffService, IAppSettingsService appSettingsService)
		{
			_navigationService     = navigationService.NotNull(nameof(navigationService));
			_clientService         = clientService.NotNull(nameof(clientService));
			_staffService          = staffService.NotNull(nameof(staffService));
			_appSettingsService    = appSettingsService.NotNull(nameof(appSettingsService));

			SearchText.Changed     += SearchText_Changed;
			SearchTask             =  new DeferredTask(ExecuteSearch, Constants.PatientSearch.SearchDelay);

			Title = Constants.AppName;
		}


		#region -- Commands --

		public string SearchTextHint => TextSource.GetText(Tooltips.SearchHint);
		public string LogCommandTitle => TextSource.GetText(Tooltips.LogTitle);
        public string LogoutCommandTitle => TextSource.GetText(Tooltips.MainSettingsLogout);

        /// <summary>
        /// Opens sync in the StayOpen state, unlike Logout, which passes OnLogout.
        /// </summary>
        public IMvxAsyncCommand SyncCommand =>
			new TallevioAsyncCommand(() =>
			{
				var parameter = new SyncViewModel.Parameter { State = SyncViewModel.State.StayOpen };
				return _navigationService.Navigate<SyncViewModel, SyncViewModel.Parameter>(parameter);
			});

		public IMvxAsyncCommand LogCommand =>
			new TallevioAsyncCommand(() => _navigationService.Navigate<LogDisplayViewModel>());

		public IMvxAsyncCommand LogoutCommand =>
			new TallevioAsyncCommand(Logout);

		public IMvxAsyncCommand<PatientListEntryProjection> ItemClickCommand =>
			new TallevioAsyncCommand<PatientListEntryProjection>(OnItemClick);

		#endregion

		#region -- Private methods --

		private void SearchText_Changed(object sender, EventArgs e)
		{
			// Every text change schedules the search again instead of querying at once.
			SearchTask.Schedule();
		}

		protected override async Task InitViewModelAsync()
		{
			await base.InitViewModelAsync().AnyContext();

			// The initial load passes CancellationToken.None, so this search's results are always
			// applied and are not tied to the deferred task.
			await ExecuteSearch(CancellationToken.None).AnyContext();
            // Log cleanup starts only after the first list has been built, and it is not awaited.
            CleanLogs();
        }

		public override void ViewDestroy(bool viewFinishing = true)
		{
			SearchTask.Cancel();
			base.ViewDestroy(viewFinishing);
		}

        public override void ViewAppeared()
        {
            base.ViewAppeared();
            // The search runs again with the current text each time the view reappears, for
            // example after returning from form selection. It is not awaited because ViewAppeared
            // returns void.
            ExecuteSearch(CancellationToken.None).FireAndForget();
        }

        private Task ExecuteSearch(CancellationToken ct)
		{
			// The text is read when the search runs, not when it was scheduled, so a delayed
			// search uses the latest input.
			return BuildContent(SearchText.Value, ct);
		}

		private async Task BuildContent(string search, CancellationToken ct)
        {
            try
            {
                var entries = await _clientService.Search(search).AnyContext();

                // The token is checked only after Search returns. A search cancelled while running
                // still completes, but its results are discarded.
                if (!ct.IsCancellationRequested)
                {
                    Items.ReplaceWith(entries);
                }
            }
            catch(Exception e)
            {
                // The exception is logged and not rethrown, so Items keeps its previous contents.
                Logger.Error("Could execute search! " + e);
            }
        }

		private Task OnItemClick(PatientListEntryProjection entry)
		{
			// The clicked entry reaches form selection through FormParameter.WithPatient.
			return _navigationService.Navigate<FormSelectionViewModel, FormParameter>(new FormParameter().WithPatient(entry));
		}

		private Task Logout()
		{
			SyncViewModel.Parameter parameter = new SyncViewModel.Parameter() { State = SyncViewModel.State.OnLogout };
			return _navigationService.Navigate<SyncViewModel, SyncViewModel.Parameter>(parameter);
		}

        private void CleanLogs()
        {
            // Started without awaiting, so cleanup does not delay showing the list.
            _appSettingsService.CleanupLogs().FireAndForget();
        }

        #endregion
    }
}
