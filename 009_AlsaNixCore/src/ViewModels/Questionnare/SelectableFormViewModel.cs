using Prinonor.Common;
using AlsaNix.Core.Services.Questionnaire;

namespace AlsaNix.Core.ViewModels.Questionnare
{
    /// <summary>
    /// One row of the form list: the form, its state and the text shown for it.
    /// </summary>
    public class SelectableFormViewModel
    {
        public SelectableFormViewModel(SelectableForm form)
        {
            Form = form.NotNull(nameof(form));
        }

        public SelectableForm Form { get; }

        public FormState State => Form.State;

        /// <summary>
        /// Gives, for example, "Assessment (MDS) 3".
        /// </summary>
        public string DisplayName => $"{Form.FormTypeName} ({Form.FormTypeAbbreviation}) {Form.Position}";
    }
}
