/*
 * Tests the text provider builder with JSON translation files served from memory: root texts, a
 * French override and a missing Italian file. Each test gets a new container. The builder is
 * registered there both as builder and as text provider, so a view model's TextSource reads
 * whatever the builder has loaded. A log that keeps only warnings shows what a missing language
 * reports.
 */
using System;
using System.Collections.Generic;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Localization;
using MvvmCross.Logging;
using MvvmCross.Plugin.JsonLocalization;
using Prinonor.MvvmCross.Plugins.Localisation;
using Prinonor.MvvmCross.Plugins.Localisation.ViewModels;
using Xunit;

// The MvvmCross container is process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Prinonor.MvvmCross.Tests
{
	public class LocalisationTests
	{
		private readonly WarningLog _log = new WarningLog();
		private readonly TextProviderBuilder _builder;

		public LocalisationTests()
		{
			// Joined as the Android setup joins it: the builder is built through IoC and registered
			// as builder and as text provider.
			MvxIoCProvider.Initialize();
			// The root file holds the default texts; the fr file overrides only hello.
			Mvx.IoCProvider.RegisterSingleton<IMvxResourceLoader>(new ResourceLoader(new Dictionary<string, string>
			{
				["LocalisationResources/Text/Translations.json"] = "{\"hello\": \"Hallo\", \"count\": \"{0} Einträge\"}",
				["LocalisationResources/Text/fr/Translations.json"] = "{\"hello\": \"Bonjour\"}"
			}));
			Mvx.IoCProvider.RegisterSingleton<IMvxLog>(_log);
			_builder = Mvx.IoCProvider.IoCConstruct<TextProviderBuilder>();
			Mvx.IoCProvider.RegisterSingleton<IMvxTextProviderBuilder>(_builder);
			Mvx.IoCProvider.RegisterSingleton<IMvxTextProvider>(_builder.TextProvider);
		}

		[Fact]
		public void TextSource_GivesLoadedText_AndTheKeyWhenMissing()
		{
			// A missing key comes back as the key itself, and count is formatted with its
			// argument, 3.
			var textSource = new TextViewModel().TextSource;

			Assert.Equal("Hallo", textSource.GetText("hello"));
			Assert.Equal("3 Einträge", textSource.GetText("count", 3));
			Assert.Equal("no_such_key", textSource.GetText("no_such_key"));
		}

		[Fact]
		public void LoadResources_LanguageOverridesRootTexts_MissingLanguageOnlyWarns()
		{
			var viewModel = new TextViewModel();
			viewModel.TextSource.GetText("hello");

			// Loading fr replaces hello but keeps count from the root file.
			_builder.LoadResources("fr");
			Assert.Equal("Bonjour", viewModel.TextSource.GetText("hello"));
			Assert.Equal("{0} Einträge", viewModel.TextSource.GetText("count"));

			// The language it has no file, so one warning is logged and the French texts stay.
			// Each load still notifies the view model, giving two reloads.
			_builder.LoadResources("it");
			Assert.Single(_log.Warnings);
			Assert.Equal("Bonjour", viewModel.TextSource.GetText("hello"));
			Assert.Equal(2, viewModel.Reloads);
		}

		private class TextViewModel : LocalizedViewModel
		{
			public int Reloads;

			/// <summary>
			/// Counting the calls instead of raising an event lets the test see each change
			/// notification.
			/// </summary>
			protected override void RaiseTextSourceChanged(object sender) => Reloads++;
		}

		private class ResourceLoader : IMvxResourceLoader
		{
			private readonly Dictionary<string, string> _files;

			public ResourceLoader(Dictionary<string, string> files) => _files = files;

			public bool ResourceExists(string resourcePath) => _files.ContainsKey(resourcePath);

			/// <summary>
			/// An unknown path yields null.
			/// </summary>
			public string GetTextResource(string resourcePath) => _files.GetValueOrDefault(resourcePath);
		}

		private class WarningLog : IMvxLog
		{
			public readonly List<string> Warnings = new List<string>();

			/// <summary>
			/// Only warnings are kept; true is returned for every level.
			/// </summary>
			public bool Log(MvxLogLevel logLevel, Func<string> messageFunc, Exception exception = null)
			{
				if (logLevel == MvxLogLevel.Warn)
					Warnings.Add(messageFunc());
				return true;
			}
		}
	}
}
