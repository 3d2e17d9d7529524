// Stand-in for MvvmCross's JsonLocalization plugin (not available from any registry here): texts
// from flat JSON dictionaries ({"key": "text"}); the content variant reads each file through the
// IMvxResourceLoader registered in IoC.
using System.Collections.Generic;
using System.IO;
using MvvmCross.Base;
using MvvmCross.Localization;
using Newtonsoft.Json;

namespace MvvmCross.Plugin.JsonLocalization
{
	public interface IMvxTextProviderBuilder
	{
		IMvxTextProvider TextProvider { get; }

		void LoadResources(string whichLocalizationFolder);
	}

	public interface IMvxJsonDictionaryTextLoader
	{
		void LoadJsonFromResource(string namespaceKey, string typeKey, string resourcePath);
	}

	public abstract class MvxJsonDictionaryTextProvider : IMvxJsonDictionaryTextLoader, IMvxTextProvider
	{
		private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();
		private readonly bool _maskErrors;

		/// <summary>
		/// With maskErrors a missing text gives its key; otherwise it throws.
		/// </summary>
		protected MvxJsonDictionaryTextProvider(bool maskErrors)
		{
			_maskErrors = maskErrors;
		}

		public abstract void LoadJsonFromResource(string namespaceKey, string typeKey, string resourcePath);

		/// <summary>
		/// Adds the file's texts, replacing those already loaded under the same key.
		/// </summary>
		public void LoadJsonFromText(string namespaceKey, string typeKey, string rawJson)
		{
			var texts = JsonConvert.DeserializeObject<Dictionary<string, string>>(rawJson);
			lock (_texts)
			{
				foreach (var text in texts)
					_texts[Key(namespaceKey, typeKey, text.Key)] = text.Value;
			}
		}

		public string GetText(string namespaceKey, string typeKey, string name)
		{
			lock (_texts)
			{
				if (_texts.TryGetValue(Key(namespaceKey, typeKey, name), out var text))
					return text;
			}
			if (_maskErrors)
				return name;
			throw new KeyNotFoundException($"No text for {namespaceKey}.{typeKey}.{name}");
		}

		public string GetText(string namespaceKey, string typeKey, string name, params object[] formatArgs)
		{
			var text = GetText(namespaceKey, typeKey, name);
			return formatArgs == null || formatArgs.Length == 0 ? text : string.Format(text, formatArgs);
		}

		private static string Key(string namespaceKey, string typeKey, string name)
			=> namespaceKey + "|" + typeKey + "|" + name;
	}

	public class MvxContentJsonDictionaryTextProvider : MvxJsonDictionaryTextProvider
	{
		public MvxContentJsonDictionaryTextProvider(bool maskErrors = true)
			: base(maskErrors)
		{
		}

		public override void LoadJsonFromResource(string namespaceKey, string typeKey, string resourcePath)
		{
			var json = Mvx.IoCProvider.Resolve<IMvxResourceLoader>().GetTextResource(resourcePath);
			if (string.IsNullOrEmpty(json))
				throw new FileNotFoundException("Text resource not found", resourcePath);
			LoadJsonFromText(namespaceKey, typeKey, json);
		}
	}
}
