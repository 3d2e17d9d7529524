using System;
using System.IO;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Localization;
using MvvmCross.Plugin.JsonLocalization;
using MvvmCross.Plugin.Messenger;
using Prinonor.Common.Net.Http;
using Prinonor.Common.Sqlite.Configurations;
using Prinonor.Common.Types.DeviceInfo;
using Prinonor.MvvmCross.Plugins.Localisation;
using AlsaNix.Core.Models.Database.Main;
using AlsaNix.Core.Services;
using AlsaNix.Core.Services.Popup;
using AlsaNix.Core.Services.Staff;
using Xunit;

// The MvvmCross IoC container is static, so tests that start the app run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AlsaNix.Core.Tests
{
	/// <summary>
	/// Starts the app as the platform setup does: a fresh IoC container, the databases in a new
	/// temporary folder, the platform's registrations (device info and popups as test versions,
	/// HTTP, messenger, the translations from AlsaNix.Droid's assets), then App.Initialize.
	/// </summary>
	public sealed class AppFixture : IDisposable
	{
		public string Folder { get; } = Path.Combine(Path.GetTempPath(), "alsanix-tests-" + Guid.NewGuid().ToString("N"));

		public TestPopupService Popups { get; } = new TestPopupService();

		public AppFixture()
		{
			Directory.CreateDirectory(Folder);
			var ioc = MvxIoCProvider.Initialize();
			ioc.RegisterSingleton<IDatabaseConfiguration>(new DatabaseConfiguration(Folder));
			ioc.RegisterSingleton<IDeviceInfoProvider>(new TestDeviceInfoProvider());
			ioc.RegisterSingleton<IPopupService>(Popups);
			ioc.RegisterSingleton(new HttpClientProvider());
			ioc.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
			ioc.RegisterSingleton<IMvxResourceLoader>(new AssetResourceLoader());

			new App().Initialize();

			var texts = new TextProviderBuilder("Prinonor", "LocalisationResources/Text", new MvxContentJsonDictionaryTextProvider(true), null);
			ioc.RegisterSingleton<IMvxTextProviderBuilder>(texts);
			ioc.RegisterSingleton<IMvxTextProvider>(texts.TextProvider);
		}

		public T Get<T>() where T : class => Mvx.IoCProvider.Resolve<T>();

		/// <summary>
		/// Logs the staff member in as StaffLoginViewModel does after authentication, which opens
		/// that user's database.
		/// </summary>
		public async Task<ActiveStaff> Login(long staffId = 7, string displayName = "Anna Muster")
		{
			var staffService = Get<IStaffService>();
			await staffService.Login(new DbActiveStaff { StaffId = staffId, DisplayName = displayName, AccessToken = "token", LastLogin = DateTime.Now });
			return await staffService.GetCurrentUser();
		}

		public void Dispose()
		{
			try { Directory.Delete(Folder, true); }
			catch (IOException) { }
		}
	}

	/// <summary>
	/// Reads the app's content files from the Assets folder copied beside the tests.
	/// </summary>
	class AssetResourceLoader : IMvxResourceLoader
	{
		static string FullPath(string resourcePath) => Path.Combine(AppContext.BaseDirectory, "Assets", resourcePath);

		public bool ResourceExists(string resourcePath) => File.Exists(FullPath(resourcePath));

		public string GetTextResource(string resourcePath) => ResourceExists(resourcePath) ? File.ReadAllText(FullPath(resourcePath)) : null;
	}

	public class TestDeviceInfoProvider : IDeviceInfoProvider
	{
		public Version Version { get; } = new Version(1, 0);

		public string UniqueDeviceId { get; } = "test-device-0001";
	}

	/// <summary>
	/// Answers every alert with AlertAnswer and every date question with PickedDate.
	/// </summary>
	public class TestPopupService : IPopupService
	{
		public AlertResult AlertAnswer { get; set; } = AlertResult.Yes;

		public DateTime PickedDate { get; set; } = new DateTime(2000, 1, 1);

		public Task<AlertResult> Alert(string title, string message, string yesButton, string noButton) => Task.FromResult(AlertAnswer);

		public Task<DateTime> PickDate(DateTime? initialDate, bool disableFuture = false) => Task.FromResult(PickedDate);

		public Task<DateTime> PickDateTime(DateTime? initialDate, bool disableFuture = false) => Task.FromResult(PickedDate);
	}
}
