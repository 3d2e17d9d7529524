/*
 * Shows the caregivers of the patient named in the form parameter and closes with the chosen
 * caregiver's id once the questionnaire service has set it as the form's contact person.
 * LoadCaregivers refills the shared Items list. It runs during initialization, again each time the
 * view appears, and after a new caregiver is created through the dialog interaction. The int
 * result is either the chosen id or 0 when the view is finished without a choice.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Prinonor.Common.Collection;
using Prinonor.Common.Debugging;
using Prinonor.Common.Extensions;
using Prinonor.Common.Mono;
using Prinonor.Common.MvvmCross.Collections;
using Prinonor.Common;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using AlsaNix.Core.Commands;
using AlsaNix.Core.Models.Database.Projections;
using AlsaNix.Core.Services.Caregiver;
using AlsaNix.Core.Services.Patient;
using AlsaNix.Core.Services.Questionnaire;
using AlsaNix.Core.ViewModels.Questionnare;

namespace AlsaNix.Core.ViewModels
{
    /// <summary>
    /// The int result type is the value passed to Close in ApplyContactPerson, or 0 from
    /// ViewDestroy.
    /// </summary>
    public class CaregiverSelectionViewModel : QuestionnaireParameterBaseViewModel, IMvxViewModel<FormParameter, int>, IMvxViewModelResult<int>
    {
        private readonly IQuestionnaireService _questionnaireService;
        private readonly ICaregiverService     _caregiverService;
        private readonly IMvxNavigationService _navigationService;
        private readonly IPatientService       _clientService;

        /// <summary>
        /// Bound list that LoadCaregivers refills from the caregiver service's result for the
        /// current patient.
        /// </summary>
        public readonly MvxBatchObservableCollection<CaregiverEntryProjection> Items = new MvxBatchObservableCollection<CaregiverEntryProjection>();
        /// <summary>
        /// Raise hands the create view model to whatever view subscribed through DialogInteraction;
        /// the view model itself never shows the dialog.
        /// </summary>
        private readonly MvxInteraction<CaregiverCreateViewModel> _dialogInteraction = new MvxInteraction<CaregiverCreateViewModel>();

        [Preserve]
        public CaregiverSelectionViewModel(IMvxNavigationService navigationService,
                                           ICaregiverService     caregiverService,
                                           IPatientService       clientService,
                                           IQuestionnaireService questionnaireService)
        {   
            _clientService        = clientService        .NotNull(nameof(clientService));
            _questionnaireService = questionnaireService .NotNull(nameof(questionnaireService));
            _navigationService    = navigationService    .NotNull(nameof(navigationService));
            _caregiverService     = caregiverService     .NotNull(nameof(caregiverService));
        }

        public IMvxInteraction<CaregiverCreateViewModel> DialogInteraction => _dialogInteraction;

        /// <summary>
        /// A new command object is built on every read of this property, so each binding that reads
        /// it gets its own instance.
        /// </summary>
        public IMvxAsyncCommand<CaregiverEntryProjection> ItemClickedCommand => new TallevioAsyncCommand<CaregiverEntryProjection>(OnItemClicked);

        public IMvxAsyncCommand NewContactPersonCommand => new TallevioAsyncCommand(OnNewContactPersonClicked);

        protected override async Task InitViewModelAsync()
        {
            await base.InitViewModelAsync().AnyContext();

            // Awaited after the base initialization, so the first load starts only once that has
            // finished.
            await LoadCaregivers().AnyContext();
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();

            // Not awaited, so ViewAppeared returns at once while the list reloads in the
            // background.
            LoadCaregivers().FireAndForget();
        }

        private async Task LoadCaregivers()
        {
            // The result is discarded; the call is only awaited so that it completes before the
            // title and the list are set.
            await Parameter.GetClient(_clientService).AnyContext();

            Title = TextSource.GetText("caregiver_create_select_title");

            var result = await _caregiverService.LoadCaregivers(Parameter.PatientId);
            Items.ReplaceWith(result);
        }

        /// <summary>
        /// The clicked entry must not be null, because its Id is read directly.
        /// </summary>
        private async Task OnItemClicked(CaregiverEntryProjection caregiver) => await ApplyContactPerson(caregiver.Id);

        private async Task ApplyContactPerson(int contactPersonId)
        {
            // The form is updated before Close, so the caller receiving the id already sees the
            // changed form; if this call throws, Close is skipped and the selection stays open.
            await _questionnaireService.SetContactPersonToForm(Parameter, contactPersonId);

            await _navigationService.Close(this, contactPersonId).AnyContext();
        }

        private async Task OnNewContactPersonClicked()
        {
            // The create view model is loaded directly instead of through navigation, with the
            // patient id passed as a string (for example 42 becomes "42") and null as saved state.
            var viewModel = (CaregiverCreateViewModel) Mvx.IoCProvider.Resolve<IMvxViewModelLoader>().LoadViewModel(new MvxViewModelInstanceRequest(typeof(CaregiverCreateViewModel))
            {
                ParameterValues = new Dictionary<string, string> { ["patientId"] = Parameter.PatientId.ToString() }
            }, null);

            _dialogInteraction.Raise(viewModel);

            // Waits until the create view model reports completion; the new caregiver is not
            // selected automatically, only listed after the reload below.
            await viewModel.WaitForContactPersonCreation();

            await LoadCaregivers().AnyContext();
        }

        /// <summary>
        /// Result source for the navigation call that opened this view; Close completes it with the
        /// chosen id, and ViewDestroy may complete it with 0.
        /// </summary>
        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            // Completing with 0 when the view is finished without a choice keeps an awaiting
            // caller from hanging; 0 therefore means no contact person was selected. A view that
            // is only recreated keeps the selection open.
            if (viewFinishing && CloseCompletionSource?.Task != null && !CloseCompletionSource.Task.IsCompleted && !CloseCompletionSource.Task.IsFaulted &&
                !CloseCompletionSource.Task.IsCanceled)
            {
                CloseCompletionSource?.TrySetResult(0);
            }

            base.ViewDestroy(viewFinishing);
        }
    }
}
