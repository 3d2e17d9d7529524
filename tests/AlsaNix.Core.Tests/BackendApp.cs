using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using Prinonor.Common.Net.Http;
using Prinonor.MvvmCross.Plugins.Localisation;
using AlsaNix.Backend;
using AlsaNix.Core.Services.Staff;
using AlsaNix.Core.ViewModels;

namespace AlsaNix.Core.Tests
{
	/// <summary>
	/// The app as AppFixture starts it, with the backend stand-in started in-process, the navigation
	/// that the platform setup registers, a presenter that records the views and the HTTP traffic
	/// going through a recording handler.
	/// </summary>
	public sealed class BackendApp : IDisposable
	{
		public BackendServer Server { get; } = BackendServer.Start();

		public AppFixture App { get; }

		public RecordingPresenter Presenter { get; } = new RecordingPresenter();

		public RecordingHandler Network { get; } = new RecordingHandler();

		public BackendApp()
		{
			Environment.SetEnvironmentVariable("ALSANIX_REGISTRY_URL", Server.RegistryUrl);
			App = new AppFixture();
			App.Get<HttpClientProvider>().MessageHandler = Network;
			var loader = new MvxViewModelLoader();
			Mvx.IoCProvider.RegisterSingleton<IMvxViewModelLoader>(loader);
			Mvx.IoCProvider.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService(loader));
			Mvx.IoCProvider.RegisterSingleton<IMvxViewPresenter>(Presenter);
		}

		public T Get<T>() where T : class => App.Get<T>();

		public string Text(string key) => new EventedLanguageBinder().GetText(key);

		/// <summary>
		/// Loads a view model as the navigation service does, without showing it.
		/// </summary>
		public T Load<T>() where T : IMvxViewModel
			=> (T)Get<IMvxViewModelLoader>().LoadViewModel(new MvxViewModelRequest(typeof(T)), null);

		public async Task<CompanyLoginViewModel> RegisterCompany(string companyId = "4711", string staffId = "1001")
		{
			var viewModel = Load<CompanyLoginViewModel>();
			viewModel.CompanyId.Value = companyId;
			viewModel.StaffId.Value = staffId;
			await viewModel.LoginCommand.ExecuteAsync();
			return viewModel;
		}

		public async Task<StaffLoginViewModel> SignIn(string password = "anna1001", string staffId = "1001")
		{
			var viewModel = Load<StaffLoginViewModel>();
			await viewModel.InitializeTask.Task;
			viewModel.StaffId.Value = staffId;
			viewModel.Password.Value = password;
			await viewModel.LoginCommand.ExecuteAsync();
			return viewModel;
		}

		/// <summary>
		/// Waits until a view model of the type is shown and started; returns the one shown last.
		/// </summary>
		public async Task<T> Shown<T>() where T : IMvxViewModel
		{
			await Presenter.Until(() => Presenter.Log.Contains("show " + typeof(T).Name));
			var viewModel = Presenter.Last<T>();
			await viewModel.InitializeTask.Task;
			return viewModel;
		}

		/// <summary>
		/// Registers the device, signs staff 1001 in and waits for the sync that follows.
		/// </summary>
		public async Task SignedInAndSynced()
		{
			await RegisterCompany();
			await SignIn();
			await Presenter.Until(() => Presenter.Count("show MainViewModel") == 1);
		}

		/// <summary>
		/// Opens the sync screen and waits until it closes, shows an error or has finished; ProgressTexts
		/// gets every progress text it shows.
		/// </summary>
		public async Task<SyncViewModel> Sync(SyncViewModel.State state = SyncViewModel.State.StayOpen, List<string> progressTexts = null)
		{
			var closed = Presenter.Count("close SyncViewModel");
			SyncViewModel viewModel = null;
			Presenter.Showing = shown =>
			{
				viewModel = shown as SyncViewModel ?? viewModel;
				if (progressTexts != null && shown is SyncViewModel sync)
					sync.ProgressText.Changed += (_, _) => progressTexts.Add(sync.ProgressText.Value);
			};
			await Get<IMvxNavigationService>().Navigate<SyncViewModel, SyncViewModel.Parameter>(new SyncViewModel.Parameter { State = state });
			await Presenter.Until(() => Presenter.Count("close SyncViewModel") > closed || viewModel.CancelButtonVisible.Value || !viewModel.SyncSpinnerVisibility.Value);
			return viewModel;
		}

		/// <summary>
		/// The rows of a table in the signed-in staff member's database.
		/// </summary>
		public async Task<List<T>> Local<T>() where T : new()
		{
			var staff = await Get<IStaffService>().GetCurrentUser();
			return await staff.Connection.RunInTransaction(c => c.Table<T>().ToListAsync());
		}

		public void Dispose()
		{
			App.Dispose();
			Server.Dispose();
		}
	}

	/// <summary>
	/// Stands in for the platform's presenter: logs each shown and closed view model ("show X",
	/// "close X") and makes the lifecycle calls its view would.
	/// </summary>
	public class RecordingPresenter : IMvxViewPresenter
	{
		private readonly List<(string Entry, IMvxViewModel ViewModel)> _log = new List<(string, IMvxViewModel)>();

		/// <summary>
		/// Called with each view model before its view is created.
		/// </summary>
		public Action<IMvxViewModel> Showing { get; set; }

		public Task<bool> Show(MvxViewModelRequest request)
		{
			var viewModel = ((MvxViewModelInstanceRequest)request).ViewModelInstance;
			Showing?.Invoke(viewModel);
			Add("show ", viewModel);
			viewModel.ViewCreated();
			viewModel.ViewAppearing();
			viewModel.ViewAppeared();
			return Task.FromResult(true);
		}

		public Task<bool> Close(IMvxViewModel viewModel)
		{
			viewModel.ViewDisappearing();
			viewModel.ViewDisappeared();
			viewModel.ViewDestroy();
			Add("close ", viewModel);
			return Task.FromResult(true);
		}

		public string[] Log
		{
			get { lock (_log) return _log.Select(e => e.Entry).ToArray(); }
		}

		public int Count(string entry) => Log.Count(e => e == entry);

		/// <summary>
		/// The view model shown last of this type.
		/// </summary>
		public T Last<T>()
		{
			lock (_log) return _log.Select(e => e.ViewModel).OfType<T>().Last();
		}

		public async Task Until(Func<bool> condition)
		{
			for (var waited = 0; !condition(); waited += 20)
			{
				if (waited > 20000)
					throw new TimeoutException("Still waiting after: " + string.Join(", ", Log));
				await Task.Delay(20);
			}
		}

		private void Add(string action, IMvxViewModel viewModel)
		{
			lock (_log) _log.Add((action + viewModel.GetType().Name, viewModel));
		}
	}

	/// <summary>
	/// The platform's message handler as a test sees it: logs each request ("GET ?query") and
	/// passes it on to the server unless Answer gives a reply of its own.
	/// </summary>
	public class RecordingHandler : DelegatingHandler
	{
		private readonly List<string> _requests = new List<string>();

		public RecordingHandler() : base(new HttpClientHandler { UseProxy = false })
		{
		}

		public Func<HttpRequestMessage, HttpStatusCode?> Answer { get; set; }

		public string[] Requests
		{
			get { lock (_requests) return _requests.ToArray(); }
		}

		protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			lock (_requests) _requests.Add(request.Method + " " + request.RequestUri.Query);
			var status = Answer?.Invoke(request);
			return status == null
				? base.SendAsync(request, cancellationToken)
				: Task.FromResult(new HttpResponseMessage(status.Value) { RequestMessage = request, Content = new StringContent("{}") });
		}
	}
}
