/*
 * Shows a patient's questionnaire forms and lets the user open one, delete an unlocked one after a
 * confirmation, or create a new one from the available form types. LoadForms refreshes the form
 * types on every call but rebuilds the list only while the update flag is set. Disappearing and
 * deleting set that flag again. Opening or creating a form changes the shared Parameter, then goes
 * through an optional caregiver selection before navigating to the questionnaire.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Prinonor.Common;
using Prinonor.Common.Extensions;
using Prinonor.Common.MvvmCross.Collections;
using Prinonor.Common.Mono;
using AlsaNix.Core.Commands;
using AlsaNix.Core.Services.Patient;
using AlsaNix.Core.Services.Popup;
using AlsaNix.Core.Services.Questionnaire;
using System.Linq;
using System.Threading.Tasks;

namespace AlsaNix.Core.ViewModels.Questionnare
{
    public class FormSelectionViewModel : QuestionnaireParameterBaseViewModel
    {
        #region Private Fields

        private readonly IPopupService _popupService;
        private readonly IMvxNavigationService _navigationService;
        private readonly IPatientService _clientService;
        private readonly IQuestionnaireService _questionnaireService;
        /// <summary>
        /// Highest Position among the loaded forms, or 0 when there are none; OnNewFormClicked
        /// passes it to WithFormType to place the next form.
        /// </summary>
        private int _maxPos;

        #endregion Private Fields

        /// <summary>
        /// Names in the same order as _formTypes, so the index the view sends to NewFormCommand
        /// points at the matching type; empty until the first load.
        /// </summary>
        public string[] Forms => _formTypes.Select(el => el.Name).ToArray();

        private bool _needsUpdate = true;
        public MvxBatchObservableCollection<SelectableFormViewModel> Items { get; } = new MvxBatchObservableCollection<SelectableFormViewModel>();

        private FormType[] _formTypes = new FormType[0];

        #region Constructors

        [Preserve]
        public FormSelectionViewModel(IMvxNavigationService navigationService, IPatientService clientService, IQuestionnaireService questionnaireService, IPopupService popupService)
        {
            this._popupService = popupService.NotNull();
            this._navigationService = navigationService.NotNull();
            this._clientService = clientService.NotNull();
            this._questionnaireService = questionnaireService.NotNull();
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Each read of these properties builds a new command instance.
        /// </summary>
        public IMvxAsyncCommand<int> NewFormCommand => new TallevioAsyncCommand<int>(OnNewFormClicked);

        public IMvxAsyncCommand<SelectableFormViewModel> ItemClickedCommand => new TallevioAsyncCommand<SelectableFormViewModel>(OnItemClicked);

        public IMvxAsyncCommand<SelectableFormViewModel> ItemLongClickedCommand => new TallevioAsyncCommand<SelectableFormViewModel>(OnItemLongClicked);

        #endregion Public Properties

        #region Protected Methods

        protected override async Task InitViewModelAsync()
        {
            await base.InitViewModelAsync().AnyContext();
            var client = await Parameter.GetClient(_clientService).AnyContext();
            Title = client.DisplayName;

            await LoadForms().AnyContext();
        }

        #endregion Protected Methods

        public override void ViewAppearing()
        {
            base.ViewAppearing();

            // Reruns the load on every appearance; the form list is only rebuilt if the view
            // disappeared since the last load.
            LoadForms().FireAndForget();
        }

        public override void ViewDisappeared()
        {
            _needsUpdate = true;

            base.ViewDisappeared();
        }

        private async Task LoadForms()
        {
            // Taken before the first await, so a disappearance during the load still asks for the next one.
            var needsUpdate = _needsUpdate;
            _needsUpdate = false;
            _formTypes = await _questionnaireService.LoadAvailableFormTypes();

            // The form types above are refreshed even when the list is kept.
            if (!needsUpdate)
            {
                return;
            }

            var forms = await _questionnaireService.LoadForms(Parameter.PatientId);

            // Example: positions 1, 3 and 2 give 3, so a new form is placed at 4.
            _maxPos = forms.Length == 0 ? 0 : forms.Max(f => f.Position);

            var vms = forms.Select(f => new SelectableFormViewModel(f));

            Items.ReplaceWith(vms);
        }

        private async Task OnItemClicked(SelectableFormViewModel item)
        {
            await CheckIfCaregiverSetAndDispatchNavigation(Parameter.WithForm(item.Form));
        }

        private async Task OnItemLongClicked(SelectableFormViewModel item)
        {
            if (item.State == FormState.Locked || item.State == FormState.Finished)
                return;

            var res = await _popupService.Alert(TextSource.GetText("dialog_attention"),
                TextSource.GetText("dialog_deleteform_confirmation"),
                TextSource.GetText("dialog_yes"),
                TextSource.GetText("dialog_no")).AnyContext();

            if (res != Services.Popup.AlertResult.Yes)
                return;

            await _questionnaireService.DeleteForm(Parameter.PatientId, item.Form.Position);

            // Forces the list to be rebuilt so the deleted form leaves it.
            _needsUpdate = true;
            await LoadForms().AnyContext();
        }

        private async Task OnNewFormClicked(int formTypeIndex)
        {
            var formToCreate = Parameter.WithFormType(_formTypes[formTypeIndex], _maxPos);
            await _questionnaireService.CreateFormStub(formToCreate);

            await CheckIfCaregiverSetAndDispatchNavigation(formToCreate);
        }

        private async Task CheckIfCaregiverSetAndDispatchNavigation(FormParameter formParameter)
        {
            var formStub = await _questionnaireService.GetFormStub(formParameter);

            // When FormTypeType is 1 no caregiver is needed and the contact id is 0; otherwise the
            // stub's contact person is used, or the caregiver selection screen is shown and its
            // int result taken.
            var contactId = formParameter.FormTypeType == 1
                ? 0
                : (formStub.ContactPersonId ?? await _navigationService.Navigate<CaregiverSelectionViewModel, FormParameter, int>(formParameter));

            // For any other type, a 0 here means no caregiver was picked, so the questionnaire is
            // not opened.
            if (contactId == 0 && formParameter.FormTypeType != 1)
                return;

            await _navigationService.Navigate<QuestionnaireViewModel, FormParameter>(formParameter.WithContactPerson(contactId));
        }
    }
}
