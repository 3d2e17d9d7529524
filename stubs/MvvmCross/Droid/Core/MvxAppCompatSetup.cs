// Stand-in for MvvmCross's Android side (not available from any registry here): the setup, which fills
// a new IoC container with the core services, the app's converters, the text resources (the app's
// Assets folder), the views container and presenter, then creates and initializes the app; the setup
// singleton that runs it once per app start; the application base that names the setup; the Serilog
// log provider; the main thread dispatcher and the current top activity. Written from this repo's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using global::Android.App;
using global::Android.Content;
using global::Android.OS;
using global::Android.Runtime;
using MvvmCross.Base;
using MvvmCross.Binding.Combiners;
using MvvmCross.Converters;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Logging
{
	public enum MvxLogProviderType
	{
		None,
		Serilog
	}

	public interface IMvxLogProvider
	{
		IMvxLog GetLogFor(string name);
	}
}

namespace MvvmCross.Platforms.Android
{
	public interface IMvxAndroidGlobals
	{
		Context ApplicationContext { get; }
	}

	public interface IMvxAndroidCurrentTopActivity
	{
		Activity Activity { get; }
	}
}

namespace MvvmCross.Platforms.Android.Core
{
	using MvvmCross.Droid.Support.V7.AppCompat;

	/// <summary>
	/// Runs the registered setup once per app start.
	/// </summary>
	public sealed class MvxAndroidSetupSingleton
	{
		private static readonly object Lock = new object();
		private static Func<MvxAppCompatSetup> _createSetup;
		private static MvxAndroidSetupSingleton _instance;
		private readonly Context _applicationContext;
		private bool _initialized;

		private MvxAndroidSetupSingleton(Context applicationContext)
			=> _applicationContext = applicationContext;

		/// <summary>
		/// The application object names its setup; a new one (a new app start) drops the running setup.
		/// </summary>
		public static void RegisterSetupType<TSetup>() where TSetup : MvxAppCompatSetup, new()
		{
			lock (Lock)
			{
				_createSetup = () => new TSetup();
				_instance = null;
			}
		}

		public static MvxAndroidSetupSingleton EnsureSingletonAvailable(Context applicationContext)
		{
			lock (Lock)
				return _instance ??= new MvxAndroidSetupSingleton(applicationContext.ApplicationContext);
		}

		public void EnsureInitialized()
		{
			lock (Lock)
			{
				if (_initialized)
					return;
				var setup = (_createSetup ?? throw new InvalidOperationException("No setup: the [Application] class derives from MvxAppCompatApplication<TSetup, TApplication>"))();
				setup.Initialize(_applicationContext);
				_initialized = true;
			}
		}
	}

	internal sealed class MvxAndroidMainThreadDispatcher : IMvxMainThreadDispatcher
	{
		public bool RequestMainThreadAction(Action action, bool maskExceptions = true)
		{
			void Run()
			{
				try
				{
					action();
				}
				catch (Exception e) when (maskExceptions)
				{
					global::Android.Util.Log.Warn("MvvmCross", "Exception masked on the main thread: " + e);
				}
			}
			if (Looper.MainLooper.IsCurrentThread)
				Run();
			else
				Looper.MainLooper.Post(Run);
			return true;
		}
	}

	internal sealed class MvxAndroidCurrentTopActivity : IMvxAndroidCurrentTopActivity
	{
		public Activity Activity => ActivityHost.TopActivity;
	}

	/// <summary>
	/// Reads the app's Assets folder, beside its Resources folder.
	/// </summary>
	internal sealed class MvxAndroidResourceLoader : IMvxResourceLoader
	{
		public bool ResourceExists(string resourcePath)
			=> File.Exists(PathOf(resourcePath));

		public string GetTextResource(string resourcePath)
			=> ResourceExists(resourcePath) ? File.ReadAllText(PathOf(resourcePath)) : null;

		private static string PathOf(string resourcePath)
			=> Path.Combine(global::Android.Content.Res.Resources.ResourcesPath, "..", "Assets", resourcePath);
	}

	/// <summary>
	/// Writes to Serilog's global logger (with MvxLogProviderType.Serilog), or nowhere.
	/// </summary>
	internal sealed class MvxLogProvider : IMvxLogProvider, IMvxLog
	{
		private readonly MvxLogProviderType _type;

		public MvxLogProvider(MvxLogProviderType type)
			=> _type = type;

		public IMvxLog GetLogFor(string name)
			=> this;

		public bool Log(MvxLogLevel logLevel, Func<string> messageFunc, Exception exception = null)
		{
			if (_type == MvxLogProviderType.Serilog && messageFunc != null)
				Serilog.Log.Logger.Write((Serilog.Events.LogEventLevel)logLevel, exception, "{Message:l}", messageFunc());
			return _type == MvxLogProviderType.Serilog;
		}
	}
}

namespace MvvmCross.Droid.Support.V7.AppCompat
{
	/// <summary>
	/// The base of the app's [Application] class; it names the app's setup.
	/// </summary>
	public abstract class MvxAppCompatApplication<TMvxAndroidSetup, TApplication> : Application
		where TMvxAndroidSetup : MvxAppCompatSetup, new()
		where TApplication : class, IMvxApplication, new()
	{
		protected MvxAppCompatApplication(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
			=> MvxAndroidSetupSingleton.RegisterSetupType<TMvxAndroidSetup>();
	}

	public abstract class MvxAppCompatSetup : IMvxAndroidGlobals
	{
		public Context ApplicationContext { get; private set; }

		/// <summary>
		/// Where the views are: the setup's own assembly.
		/// </summary>
		protected virtual IEnumerable<Assembly> AndroidViewAssemblies => new[] { GetType().Assembly };

		/// <summary>
		/// A new container each time, so every app start begins afresh.
		/// </summary>
		internal void Initialize(Context applicationContext)
		{
			ApplicationContext = applicationContext;
			var ioc = MvxIoCProvider.Initialize();
			ioc.RegisterSingleton<IMvxAndroidGlobals>(this);
			ioc.RegisterSingleton<IMvxMainThreadDispatcher>(new MvxAndroidMainThreadDispatcher());
			ioc.RegisterSingleton<IMvxAndroidCurrentTopActivity>(new MvxAndroidCurrentTopActivity());
			var logProvider = CreateLogProvider();
			ioc.RegisterSingleton(logProvider);
			ioc.RegisterSingleton(logProvider.GetLogFor("MvvmCross"));
			InitializeFirstChance();
			ioc.RegisterSingleton<IMvxViewModelLoader>(new MvxViewModelLoader());
			ioc.RegisterSingleton<IMvxNavigationService>(ioc.IoCConstruct<MvxNavigationService>());
			ioc.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
			var converters = new MvxValueConverterRegistry();
			ioc.RegisterSingleton<IMvxValueConverterRegistry>(converters);
			FillValueConverters(converters);
			ioc.RegisterSingleton<IMvxValueCombinerRegistry>(new MvxValueCombinerRegistry());
			ioc.RegisterSingleton<IMvxResourceLoader>(new MvxAndroidResourceLoader());
			var views = CreateViewsContainer(applicationContext);
			views.AddAll(AndroidViewAssemblies);
			ioc.RegisterSingleton(views);
			var presenter = CreateViewPresenter();
			ioc.RegisterSingleton(presenter);
			ioc.RegisterSingleton<IMvxViewPresenter>(presenter);
			var app = CreateApp();
			ioc.RegisterSingleton(app);
			app.Initialize();
			InitializeLastChance();
		}

		protected virtual void InitializeFirstChance()
		{
		}

		protected abstract IMvxApplication CreateApp();

		protected virtual void InitializeLastChance()
		{
		}

		public virtual MvxLogProviderType GetDefaultLogProviderType()
			=> MvxLogProviderType.None;

		protected virtual IMvxLogProvider CreateLogProvider()
			=> new MvxLogProvider(GetDefaultLogProviderType());

		protected virtual IMvxAndroidViewPresenter CreateViewPresenter()
			=> new MvxAppCompatViewPresenter(AndroidViewAssemblies);

		protected virtual IMvxAndroidViewsContainer CreateViewsContainer(Context applicationContext)
			=> new MvxAndroidViewsContainer(applicationContext);

		protected virtual void FillValueConverters(IMvxValueConverterRegistry registry)
		{
		}

		public virtual IEnumerable<Assembly> GetViewModelAssemblies()
			=> new[] { Mvx.IoCProvider.Resolve<IMvxApplication>().GetType().Assembly };
	}
}
