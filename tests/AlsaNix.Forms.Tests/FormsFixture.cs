using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using AlsaNix.Backend;
using AlsaNix.Core.Services;
using AlsaNix.Core.Services.Password;
using AlsaNix.Core.Services.Staff;
using AlsaNix.Core.Services.Sync;
using AlsaNix.Core.Tests;
using Xunit;

namespace AlsaNix.Forms.Tests
{
	/// <summary>
	/// The app as AppFixture starts it, with the navigation of the platform setup and a presenter
	/// that records what is shown, against the backend replacement on 127.0.0.1.
	/// </summary>
	public sealed class FormsFixture : IDisposable
	{
		public BackendServer Server { get; } = BackendServer.Start();

		public AppFixture App { get; }

		public RecordingPresenter Presenter { get; } = new RecordingPresenter();

		public FormsFixture()
		{
			Environment.SetEnvironmentVariable("ALSANIX_REGISTRY_URL", Server.RegistryUrl);
			App = new AppFixture();
			Mvx.IoCProvider.RegisterSingleton<IMvxViewModelLoader>(new MvxViewModelLoader());
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMvxNavigationService, MvxNavigationService>();
			Mvx.IoCProvider.RegisterSingleton<IMvxViewPresenter>(Presenter);
		}

		public T Get<T>() where T : class => App.Get<T>();

		/// <summary>
		/// Registers company 4711, logs the staff member in and runs the first sync, as the login
		/// view models do.
		/// </summary>
		public async Task SignIn(string staffId = "1001", string password = "anna1001")
		{
			var registration = Get<ICompanyRegistrationService>();
			var staff = Get<IStaffService>();
			var backend = await registration.QueryBackendForCompany("4711");
			Assert.True(await staff.CheckForStaff(backend, staffId));
			await registration.StoreBackendLocally(backend);
			var active = await staff.Authenticate(staffId, password);
			Get<IPasswordService>().StorePassword(password, staffId);
			await staff.Login(active);
			await Sync();
		}

		public async Task Sync()
		{
			var finished = new TaskCompletionSource<SyncProgress>();
			using var token = Get<IMvxMessenger>().Subscribe<SyncFinishedEvent>(e => finished.TrySetResult(e.Progress));
			Get<ISyncService>().RequestSynchronization();
			Assert.Null((await finished.Task.WaitAsync(TimeSpan.FromSeconds(30))).Exception);
		}

		/// <summary>
		/// Navigates as the app does and returns the shown view model once it has started.
		/// </summary>
		public async Task<TViewModel> Open<TViewModel>() where TViewModel : IMvxViewModel
		{
			await Get<IMvxNavigationService>().Navigate<TViewModel>();
			return await Presenter.Shown<TViewModel>();
		}

		public async Task<TViewModel> Open<TViewModel, TParameter>(TParameter parameter) where TViewModel : IMvxViewModel<TParameter>
		{
			await Get<IMvxNavigationService>().Navigate<TViewModel, TParameter>(parameter);
			return await Presenter.Shown<TViewModel>();
		}

		public void Dispose()
		{
			App.Dispose();
			Server.Dispose();
		}
	}

	/// <summary>
	/// Keeps what navigation shows and closes; closing destroys the view as the platform does.
	/// </summary>
	public class RecordingPresenter : IMvxViewPresenter
	{
		readonly List<IMvxViewModel> _shown = new List<IMvxViewModel>();

		public List<IMvxViewModel> Closed { get; } = new List<IMvxViewModel>();

		public Task<bool> Show(MvxViewModelRequest request)
		{
			lock (_shown)
				_shown.Add(((MvxViewModelInstanceRequest) request).ViewModelInstance);
			return Task.FromResult(true);
		}

		public Task<bool> Close(IMvxViewModel viewModel)
		{
			lock (_shown)
				Closed.Add(viewModel);
			viewModel.ViewDestroy();
			return Task.FromResult(true);
		}

		public int Count<T>()
		{
			lock (_shown)
				return _shown.OfType<T>().Count();
		}

		/// <summary>
		/// Waits for the latest view model of the type to be shown and started.
		/// </summary>
		public async Task<T> Shown<T>()
		{
			for (var i = 0; i < 500; i++)
			{
				T viewModel;
				lock (_shown)
					viewModel = _shown.OfType<T>().LastOrDefault();
				if (viewModel != null)
				{
					await ((IMvxViewModel) viewModel).InitializeTask.Task;
					return viewModel;
				}
				await Task.Delay(20);
			}
			throw new TimeoutException(typeof(T).Name + " was not shown");
		}
	}
}
