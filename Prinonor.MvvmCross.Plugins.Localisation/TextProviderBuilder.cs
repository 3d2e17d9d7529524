/*
 * Loads JSON translation files into a text loader and exposes a text provider, raising
 * ResourcesChanged after each load so that binders can refresh. The constructor performs an
 * initial load from the root resource folder. Later calls to LoadResources with a localisation
 * folder name load from that subfolder instead. The shorter constructors make one
 * MvxJsonDictionaryTextProvider serve as both loader and provider, so whatever is loaded becomes
 * the text that TextProvider serves.
 */
using System.Collections.Generic;
using MvvmCross.Exceptions;
using MvvmCross.Logging;
using MvvmCross.Localization;
using MvvmCross.Plugin.JsonLocalization;

namespace Prinonor.MvvmCross.Plugins.Localisation
{
    public class TextProviderBuilder : IMvxTextProviderBuilder, IResourcesChanged
    {
        #region Provides ResourcesChanged

        public event ResourcesChangedEventHandler ResourcesChanged;

        #endregion


        private readonly IMvxLog                   _log;

        private readonly string                    _generalNamespaceKey;
        private readonly string                    _rootFolderForResources;
        private readonly IMvxJsonDictionaryTextLoader _textLoader;
        private readonly IMvxTextProvider          _textProvider;

        public IMvxTextProvider TextProvider 
            => _textProvider;


        /// <summary>
        /// The namespace key "Prinonor" and the single "Translations" entry match the defaults used
        /// by EventedLanguageBinder and LocalizedViewModel.
        /// </summary>
        public TextProviderBuilder(IMvxLog log)
                : this ("Prinonor", "LocalisationResources/Text", new MvxContentJsonDictionaryTextProvider(true), log)
        {
        }


        /// <summary>
        /// The provider serves as both loader and text provider, so loaded text is what
        /// TextProvider returns.
        /// </summary>
        public TextProviderBuilder(string generalNamespaceKey,
                                   string rootFolderForResources,
                                   MvxJsonDictionaryTextProvider provider,
                                   IMvxLog log)
            : this (generalNamespaceKey, rootFolderForResources, provider, provider, log) 
        {
        }
        

        public TextProviderBuilder(string generalNamespaceKey,
                                   string rootFolderForResources,
                                   IMvxJsonDictionaryTextLoader textLoader,
                                   IMvxTextProvider textProvider,
                                   IMvxLog log = null)
        {
            _log = log;
            _generalNamespaceKey = generalNamespaceKey;
            _rootFolderForResources = rootFolderForResources;
            _textLoader = textLoader;
            _textProvider = textProvider;

            // This runs inside the constructor, before any handler can subscribe, so the first
            // load notifies no one. It reads from the root folder, e.g.
            // "LocalisationResources/Text/Translations.json".
            LoadResources(string.Empty);
        }


        #region Private properties

            /// <summary>
            /// Maps each type key to a file name without extension. A new dictionary is built on
            /// every read.
            /// </summary>
            private IEnumerable<KeyValuePair<string, string>> ResourceFiles
                            => new Dictionary<string, string>
                                    { { "Translations", "Translations" } };

        #endregion


        public void LoadResources(string whichLocalisationFolder)
        {
            foreach (var fileKeyToLoad in ResourceFiles)
            {
                try
                {
                    _textLoader.LoadJsonFromResource(_generalNamespaceKey,
                                                     fileKeyToLoad.Key,
                                                     GetResourceFilePath(whichLocalisationFolder, fileKeyToLoad.Value));
                }
                catch (System.Exception ex)
                {
                    // A missing or unreadable file is only logged, and the loop carries on with
                    // the remaining files. With a null log, nothing is reported.
                    _log?.Warn("Language file could not be loaded for {0}.{1} - {2}",
                                  whichLocalisationFolder, fileKeyToLoad.Key, ex.ToLongString());
                }
            }

            // This fires even when every file failed to load, so listeners refresh regardless of
            // the outcome.
            ResourcesChanged?.Invoke(this);
        }

        private string GetResourceFilePath(string whichLocalisationFolder, string whichFile)
        {
            // For example, folder "fr" gives "LocalisationResources/Text/fr/Translations.json",
            // while a null or empty folder selects the root.
            return string.IsNullOrEmpty(whichLocalisationFolder)
                            ? string.Format("{0}/{1}.json", _rootFolderForResources, whichFile)
                            : string.Format("{0}/{1}/{2}.json", _rootFolderForResources, whichLocalisationFolder, whichFile);
        }
    }
}
