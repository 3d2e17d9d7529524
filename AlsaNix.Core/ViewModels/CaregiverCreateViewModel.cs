/*
 * Backs the form for adding a caregiver to a patient. Seven bound properties collect the input,
 * each setter re-raises CanSave, and three async commands handle confirm, cancel and date picking.
 * A caller sets the patient through Init, then awaits WaitForContactPersonCreation. That returns
 * the new caregiver id on confirm, or null on cancel.
 */
using System;
using System.Threading.Tasks;
using Core.LocalisationResources;
using Prinonor.Common.Debugging;
using Prinonor.Common.Mono;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using AlsaNix.Core.Commands;
using AlsaNix.Core.Models.Database.Projections;
using AlsaNix.Core.Services.Caregiver;
using AlsaNix.Core.Services.Popup;
using AlsaNix.Core.ViewModels.Base;

namespace AlsaNix.Core.ViewModels
{
    public class CaregiverCreateViewModel : BaseViewModel
    {
        private readonly ICaregiverService _caregiverService;
        private readonly IPopupService _popupService;
        /// <summary>
        /// Copied into every created caregiver; it stays 0 unless Init sets it first.
        /// </summary>
        private long _patientId;
        
        private string _firstName;
        private string _lastName;
        private DateTime? _birthDate;
        private string _civilState;
        private string _relationship;
        private string _cohabitant;
        private string _profession;

        /// <summary>
        /// Result slot shared by WaitForContactPersonCreation and the confirm and cancel commands.
        /// TrySetResult completes it once; any later call returns false and has no effect on the
        /// awaiting caller.
        /// </summary>
        private TaskCompletionSource<int?> _waiter = new TaskCompletionSource<int?>();

        public CaregiverCreateViewModel(ICaregiverService caregiverService, IPopupService popupService)
        {
            _caregiverService = caregiverService;
            _popupService = popupService;
            ConfirmationCommand = new TallevioAsyncCommand(ConfirmCreation);
            CancelledCommand = new TallevioAsyncCommand(CancelledCreation);
            SelectBirthdayCommand = new TallevioAsyncCommand(SelectBirthday);
        }

        [Preserve]
        public void Init(long patientId)
        {
            _patientId = patientId;
        }

        public TallevioAsyncCommand ConfirmationCommand { get; }
        public TallevioAsyncCommand CancelledCommand { get; }
        public TallevioAsyncCommand SelectBirthdayCommand { get; }

        /// <summary>
        /// Hint properties look up their text on every read rather than caching it.
        /// </summary>
        public string FirstNameHint => TextSource.GetText(Text.Caregiver.Create.Firstname);

        public string FirstName
        {
            get => _firstName;
            set
            {
                SetProperty(ref _firstName, value);
                // CanSave depends on all seven fields, so each setter raises it even when
                // SetProperty saw no change.
                RaisePropertyChanged(nameof(CanSave));
            }
        }

        public string LastNameHint => TextSource.GetText(Text.Caregiver.Create.Lastname);

        public string LastName
        {
            get => _lastName;
            set
            {
                SetProperty(ref _lastName, value);
                RaisePropertyChanged(nameof(CanSave));
            }
        }

        public string BirthDateHint => TextSource.GetText(Text.Caregiver.Create.Birthday);

        /// <summary>
        /// Shows the hint until a date is set; for 5 March 1980, the "dd.M.yyyy" format gives
        /// "05.3.1980".
        /// </summary>
        public string BirthDateString => BirthDate?.Date.ToString(Constants.TallevioDateFormat) ?? BirthDateHint;

        public DateTime? BirthDate
        {
            get => _birthDate;
            set
            {
                SetProperty(ref _birthDate, value);
                RaisePropertyChanged(nameof(CanSave));
                RaisePropertyChanged(nameof(BirthDateString));
            }
        }

        public string CivilStateHint => TextSource.GetText(Text.Caregiver.Create.Civilstate);

        public string CivilState
        {
            get => _civilState;
            set
            {
                SetProperty(ref _civilState, value);
                RaisePropertyChanged(nameof(CanSave));
            }
        }

        public string RelationshipHint => TextSource.GetText(Text.Caregiver.Create.Relationship);

        public string Relationship
        {
            get => _relationship;
            set
            {
                SetProperty(ref _relationship, value);
                RaisePropertyChanged(nameof(CanSave));
            }
        }

        public string CohabitantHint => TextSource.GetText(Text.Caregiver.Create.Cohabitant);

        public string Cohabitant
        {
            get => _cohabitant;
            set
            {
                SetProperty(ref _cohabitant, value);
                RaisePropertyChanged(nameof(CanSave));
            }
        }

        public string ProfessionHint => TextSource.GetText(Text.Caregiver.Create.Profession);

        public string Profession
        {
            get => _profession;
            set
            {
                SetProperty(ref _profession, value);
                RaisePropertyChanged(nameof(CanSave));
            }
        }

        public string SaveButtonText => TextSource.GetText(Text.Caregiver.Create.Save);

        /// <summary>
        /// Whitespace-only text counts as empty, so "  " in any field keeps CanSave false.
        /// </summary>
        public bool CanSave => !string.IsNullOrWhiteSpace(FirstName)
                               && !string.IsNullOrWhiteSpace(LastName)
                               && !string.IsNullOrWhiteSpace(CivilState)
                               && !string.IsNullOrWhiteSpace(Relationship)
                               && !string.IsNullOrWhiteSpace(Cohabitant)
                               && !string.IsNullOrWhiteSpace(Profession)
                               && BirthDate.HasValue;

        private async Task ConfirmCreation()
        {
            if (_waiter == null)
                return;

            // BirthDate.Value throws InvalidOperationException when no date is set, so this call
            // relies on a date having been picked, which CanSave also requires.
            int newCaregiverId = await _caregiverService.CreateCaregiver(new CaregiverCreateProjection
            {
                PatientId = _patientId,
                FirstName = FirstName,
                LastName = LastName,
                BirthDate = BirthDate.Value,
                CivilState = CivilState,
                Relationship = Relationship,
                Cohabitant = Cohabitant,
                Profession = Profession
            });
            
            // Hands the new id to whoever awaits WaitForContactPersonCreation.
            _waiter?.TrySetResult(newCaregiverId);
        }

        public async Task<int?> WaitForContactPersonCreation()
        {
            // A fresh source is created on every call, so a confirm or cancel that ran before this
            // call is not seen. The caller must start waiting before the user acts.
            _waiter = new TaskCompletionSource<int?>();
            return await _waiter.Task;
        }

        private Task CancelledCreation()
        {
            // Null marks cancellation and is distinct from any id, since CreateCaregiver returns a
            // non-nullable int.
            _waiter?.TrySetResult(null);
            return Task.CompletedTask;
        }

        private async Task SelectBirthday()
        {
            // PickDate gets the current date as a starting value and returns a non-nullable date,
            // so BirthDate is set afterwards.
            DateTime choosenDate = await _popupService.PickDate(BirthDate);
            BirthDate = choosenDate;
        }
    }
}
