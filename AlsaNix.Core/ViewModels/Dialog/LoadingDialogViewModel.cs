using Core.LocalisationResources;
using AlsaNix.Core.ViewModels.Base;

namespace AlsaNix.Core.ViewModels.Dialog
{
    /// <summary>
    /// Modal busy dialog; it shows Message, or the loading text when none is set.
    /// </summary>
    public class LoadingDialogViewModel : BaseViewModel
    {
        private string _message;

        public string Message
        {
            get => _message ?? TextSource.GetText(Text.Message.Loading.Title);
            set => _message = value;
        }
    }
}
