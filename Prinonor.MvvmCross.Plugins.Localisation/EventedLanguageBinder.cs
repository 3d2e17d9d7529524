/*
 * Extends the MvvmCross language binder so that reloads of text resources reach listeners. The
 * first read of TextProvider subscribes to the ResourcesChanged event of the
 * IMvxTextProviderBuilder resolved from IoC. Each notification from that builder is then re-raised
 * from this binder's own ResourcesChanged event.
 */
using MvvmCross;
using MvvmCross.Localization;
using MvvmCross.Plugin.JsonLocalization;

namespace Prinonor.MvvmCross.Plugins.Localisation
{
    public class EventedLanguageBinder : MvxLanguageBinder, IResourcesChanged
    {
        static public EventedLanguageBinder Default { get; } = new EventedLanguageBinder();

        bool _hasBoundToEvent = false;
        #region Provides ResourcesChanged

        public event ResourcesChangedEventHandler ResourcesChanged;

        /// <summary>
        /// Attaches the handler before any text lookup, so it is already in place when the first
        /// TextProvider read wires up the builder's event.
        /// </summary>
        public EventedLanguageBinder(ResourcesChangedEventHandler eventHandler,
                                     string namespaceName = "Prinonor", 
                                     string typeName = "Translations")
            : this (namespaceName, typeName)
        {
            ResourcesChanged += eventHandler;
        }

        #endregion


        public EventedLanguageBinder(string namespaceName = "Prinonor", string typeName = "Translations") 
            : base(namespaceName, typeName) {
        }


        protected override IMvxTextProvider TextProvider
        {
            get
            {
                // The flag is set before resolving, so the subscription is attempted only once. If
                // the resolved builder does not implement IResourcesChanged, later reads never
                // retry.
                if (_hasBoundToEvent)
                    return base.TextProvider;

                // detect that value is resolved and add the event registration

                _hasBoundToEvent = true;

                var resourcesChanged = Mvx.IoCProvider.Resolve<IMvxTextProviderBuilder>() as IResourcesChanged;

                if (null != resourcesChanged)
                    resourcesChanged.ResourcesChanged += TextProviderResourcesChanged;

                return base.TextProvider;
            }
        }

        void TextProviderResourcesChanged(object sender)
        {
            ResourcesChanged?.Invoke(sender);
        }
    }
}
