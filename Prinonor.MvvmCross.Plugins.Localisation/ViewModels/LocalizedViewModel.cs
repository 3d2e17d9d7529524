/*
 * Gives view models a lazily created language binder whose resource reloads call
 * RaiseTextSourceChanged, which subclasses can override to refresh bound text. The binder's
 * namespace and type names are overridable as well.
 */
using MvvmCross.Localization;
using Prinonor.Common.MvvmCross.ViewModels;

namespace Prinonor.MvvmCross.Plugins.Localisation.ViewModels
{
    public abstract class LocalizedViewModel : CommonViewModel
    {
        IMvxLanguageBinder _textSource;
        /// <summary>
        /// The binder is created on first access, so no reload notifications reach this view model
        /// until something reads TextSource.
        /// </summary>
        public IMvxLanguageBinder TextSource
                => _textSource ?? (_textSource = CreateLanguageBinder());

        protected virtual string LanguageBinderNamespaceName => "Prinonor";

        protected virtual string LanguageBinderTypeName => "Translations";


        protected virtual IMvxLanguageBinder CreateLanguageBinder()
            => new EventedLanguageBinder(RaiseTextSourceChanged,
                                         LanguageBinderNamespaceName,
                                         LanguageBinderTypeName);
        
        protected virtual void RaiseTextSourceChanged(object sender)
        {
        }
    }
}
