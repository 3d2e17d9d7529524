using Prinonor.Common;
using AlsaNix.Core.Services.Questionnaire;

namespace AlsaNix.Core.ViewModels.Questionnare
{
    /// <summary>
    /// One row of the form list: the form and its state.
    /// </summary>
    public class SelectableFormViewModel
    {
        public SelectableFormViewModel(SelectableForm form)
        {
            Form = form.NotNull(nameof(form));
        }

        public SelectableForm Form { get; }

        public FormState State => Form.State;
    }
}
