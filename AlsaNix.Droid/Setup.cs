/*
 * Configures how the Android MvvmCross app starts up. It registers platform services in the IoC
 * container, sets up Serilog logging and the text provider, and chooses the view presenter, the
 * views container and the value converters that bindings use. MvvmCross calls these overrides at
 * its own points during startup. InitializeFirstChance registers services early, and
 * InitializeLastChance builds the text provider at the end. Each phase records its elapsed time
 * through the application stopwatch.
 */
using Android.Content;
using Prinonor.Common.Debugging;
using Prinonor.Common.MvvmCross;
using Prinonor.Common.MvvmCross.Converters;
using Prinonor.Common.MvvmCross.Droid.Providers;
using Prinonor.Common.Net.Http;
using Prinonor.Common.Sqlite.Configurations;
using Prinonor.Common.Types.DeviceInfo;
using Prinonor.MvvmCross.Plugins.Localisation;
using Prinonor.Questionnaire.MvvmCross.Validation;
using ModernHttpClient;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Binding.Combiners;
using MvvmCross.Converters;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Localization;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Plugin.JsonLocalization;
using MvvmCross.Plugin.Visibility;
using MvvmCross.ViewModels;
using Serilog;
using AlsaNix.Core;
using AlsaNix.Core.Converter;
using AlsaNix.Core.Services.Popup;
using AlsaNix.Droid.Converter;
using AlsaNix.Droid.Presenter;
using AlsaNix.Droid.Service.Popup;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;

namespace AlsaNix.Droid
{
    public class Setup : MvxAppCompatSetup
    {
        public Setup()
        {
            // The constructor only records timing and does no setup.
            AlsaNixApplication.Stopwatch.TraceStopwatch("Setup - Constructor Total");
        }

        protected override void InitializeFirstChance()
        {
            // The timing scope covers just the registrations inside the block. The "Total" trace
            // after it is recorded separately.
            using (new StopwatchUtils("Setup - InitializeFirstChance"))
            {
                // Base setup runs first so that the core MvvmCross services exist before these
                // registrations are added.
                base.InitializeFirstChance();
                // The database configuration receives the path of the MyDocuments special folder.
                Mvx.RegisterSingleton<IDatabaseConfiguration>(new DatabaseConfiguration(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)));
                // DroidPopupService is not built here. It is created on the first resolve and then
                // reused.
                Mvx.LazyConstructAndRegisterSingleton<IPopupService, DroidPopupService>();
                Mvx.RegisterSingleton<IDeviceInfoProvider>(new DeviceInfoProvider());
                InitializeHttpClient();
            }
            AlsaNixApplication.Stopwatch.TraceStopwatch("Setup - InitializeFirstChance Total");
        }

        protected override IMvxApplication CreateApp() => new App();

        protected override void InitializeLastChance()
        {
            using (new StopwatchUtils("Setup - InitializeLastChance"))
            {
                base.InitializeLastChance();
                InitializeTextProvider();
                InitializeFFImageLoading();
            }
            AlsaNixApplication.Stopwatch.TraceStopwatch("Setup - InitializeLastChance Total");
        }

        public override MvxLogProviderType GetDefaultLogProviderType() => MvxLogProviderType.Serilog;

        protected override IMvxLogProvider CreateLogProvider()
        {
            // The static Log.Logger must be assigned before base.CreateLogProvider, because the
            // Serilog provider chosen in GetDefaultLogProviderType logs through it. It writes
            // events at Debug level and above to the Android log, and tags every event with the
            // same SourceContext.
            Log.Logger = new LoggerConfiguration()
                .WriteTo.AndroidLog()
                .MinimumLevel.Debug()
                .Enrich.WithProperty("SourceContext", $"ALSANIX-Mobile")
                 .CreateLogger();
            return base.CreateLogProvider();
        }

        private static void InitializeHttpClient()
        {
            // NativeMessageHandler from ModernHttpClient sends requests through the platform's
            // native networking stack.
            Mvx.RegisterSingleton<HttpClientProvider>(new HttpClientProvider()
            {
                MessageHandler = new NativeMessageHandler()
            });
        }

        private void InitializeTextProvider()
        {
            // IoCConstruct resolves the builder's constructor dependencies from the container, so
            // the services registered earlier must already exist.
            var builder = Mvx.IoCProvider.IoCConstruct<TextProviderBuilder>();
            // The builder and its TextProvider are registered as singletons, so both interfaces
            // resolve to these same instances.
            Mvx.IoCProvider.RegisterSingleton<IMvxTextProviderBuilder>(builder);
            Mvx.IoCProvider.RegisterSingleton<IMvxTextProvider>(builder.TextProvider);
        }

        private void InitializeFFImageLoading()
        {
        }

        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            // The presenter finds views in AndroidViewAssemblies.
            return new MvxAppCompatViewPresenter(AndroidViewAssemblies);
        }

        protected override IMvxAndroidViewsContainer CreateViewsContainer(Context applicationContext) => new TallevioViewsContainer(applicationContext);

        protected override void FillValueConverters(IMvxValueConverterRegistry registry)
        {
            // The combiner registry may not be registered yet when converters are filled in.
            // CallbackWhenRegistered runs this action once the registry becomes available.
            Action<IMvxValueCombinerRegistry> addCombiner = combinerRegistry =>
            {
                combinerRegistry.AddOrOverwrite("CombineValidationErrors", new ValidationErrorCombiner());
            };
            Mvx.CallbackWhenRegistered(addCombiner);
            // The base converters are added first. AddOrOverwrite then replaces any base converter
            // with the same name.
            base.FillValueConverters(registry);
            registry.AddOrOverwrite(ConverterNames.Visibility, new MvxVisibilityValueConverter());
            registry.AddOrOverwrite(ConverterNames.BooleanInverter, new BooleanInverterValueConverter());
            registry.AddOrOverwrite("DateTimeToString", new DateTimeToStringConverter());
            registry.AddOrOverwrite("NullableDateTimeToString", new NullableDateTimeToStringConverter());
            registry.AddOrOverwrite("LogSeverityToString", new LogSeverityToStringConverter());
            registry.AddOrOverwrite("FormStateToIcon", new FormStateToIconConverter());
            registry.AddOrOverwrite("SubSequentialNumber", new SubSequentialNumberConverter());
            // Validation errors are turned into text through the default language binder.
            registry.AddOrOverwrite("ValidationErrorToString", new ValidationErrorToStringConverter(EventedLanguageBinder.Default));
        }

        /// <summary>
        /// Appends this assembly so that view models defined here are found along with those the
        /// base setup returns.
        /// </summary>
        public override IEnumerable<Assembly> GetViewModelAssemblies() => base.GetViewModelAssemblies().Concat(new List<Assembly>
        {
            { typeof(Setup).Assembly }
        });
    }
}
