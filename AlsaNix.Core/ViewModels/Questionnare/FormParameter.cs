/*
 * Carries the patient, form type, position, state and contact person of one questionnaire form
 * between view models, and writes them to and reads them back from a saved-state bundle as
 * strings. The With methods change this same instance and return it, so every caller holding it
 * sees the change. GetClient fetches the patient projection once and caches it, and WithPatient
 * can set that cache directly.
 */
using Prinonor.Common.Extensions;
using MvvmCross.ViewModels;
using AlsaNix.Core.Models.Database.Projections;
using AlsaNix.Core.Services.Patient;
using AlsaNix.Core.Services.Questionnaire;
using System.Threading.Tasks;

namespace AlsaNix.Core.ViewModels.Questionnare
{
    public class FormParameter
    {
        public long PatientId { get; set; }
        public int FormTypeId { get; set; }
        public string FormTypeAbbreviation { get; set; }
        public int FormTypeType { get; set; }
        public int Position { get; set; }
        public FormState State { get; set; }
        /// <summary>
        /// True for both Locked and Finished; Pending and any other state count as editable.
        /// </summary>
        public bool IsLocked => State == FormState.Locked || State == FormState.Finished;
        public int ContactPersonId { get; set; }

        /// <summary>
        /// Cache read by GetClient; it is not written to the bundle, so after a reload the next
        /// call fetches it again.
        /// </summary>
        private PatientListEntryProjection _client;

        internal void SaveStateToBundle(IMvxBundle bundle)
        {
            bundle.Data["PatientId"] = PatientId.ToString();
            bundle.Data["FormTypeId"] = FormTypeId.ToString();
            bundle.Data["FormTypeAbbreviation"] = FormTypeAbbreviation;
            bundle.Data["FormTypeType"] = FormTypeType.ToString();
            bundle.Data["Position"] = Position.ToString();
            // The state is stored as its numeric value, which ReloadFromBundle casts back to
            // FormState.
            bundle.Data["State"] = ((int)State).ToString();
            bundle.Data["ContactPersonId"] = ContactPersonId.ToString();
        }

        internal static FormParameter ReloadFromBundle(IMvxBundle state)
        {
            return new FormParameter
            {
                PatientId = long.Parse(state.Data["PatientId"]),
                FormTypeId = int.Parse(state.Data["FormTypeId"]),
                FormTypeAbbreviation = state.Data["FormTypeAbbreviation"],
                FormTypeType = int.Parse(state.Data["FormTypeType"]),
                Position = int.Parse(state.Data["Position"]),
                State = (FormState)int.Parse(state.Data["State"]),
                ContactPersonId = int.Parse(state.Data["ContactPersonId"])
            };
        }

        public async Task<PatientListEntryProjection> GetClient(IPatientService service)
        {
            return _client ?? (_client = await service.GetClientProjection(PatientId).AnyContext());
        }

        public FormParameter WithPatient(PatientListEntryProjection client)
        {
            _client = client;
            PatientId = client.PatientId;

            return this;
        }

        public FormParameter WithForm(SelectableForm form)
        {
            this.FormTypeId = form.FormTypeId;
            this.FormTypeAbbreviation = form.FormTypeAbbreviation;
            this.FormTypeType = form.FormTypeType;
            this.Position = form.Position;
            this.State = form.State;

            return this;
        }

        public FormParameter WithFormType(FormType formType, int maxPos)
        {
            FormTypeId = formType.Id;
            FormTypeAbbreviation = formType.Abbreviation;
            FormTypeType = formType.Type;
            // The increment changes only the local copy: with maxPos 4 the new form gets Position
            // 5 and the caller's value stays 4.
            Position = ++maxPos;
            State = FormState.Pending;

            return this;
        }

        public FormParameter WithContactPerson(int contactPersonId)
        {
            this.ContactPersonId = contactPersonId;

            return this;
        }
    }
}
