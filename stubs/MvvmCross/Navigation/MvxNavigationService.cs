// Stand-in for MvvmCross (not available from any registry here): navigation. View models are loaded
// through IMvxViewModelLoader and handed as MvxViewModelInstanceRequest to the IMvxViewPresenter
// registered in IoC; result navigations await the view model's CloseCompletionSource.
using System;
using System.Threading.Tasks;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Navigation
{
	public interface IMvxNavigationService
	{
		Task Navigate<TViewModel>() where TViewModel : IMvxViewModel;

		Task Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel<TParameter>;

		Task<TResult> Navigate<TViewModel, TResult>() where TViewModel : IMvxViewModelResult<TResult>;

		Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param) where TViewModel : IMvxViewModel<TParameter, TResult>;

		Task<bool> Close(IMvxViewModel viewModel);

		Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result);
	}

	public class MvxNavigationService : IMvxNavigationService
	{
		private readonly IMvxViewModelLoader _viewModelLoader;

		public MvxNavigationService(IMvxViewModelLoader viewModelLoader)
		{
			_viewModelLoader = viewModelLoader;
		}

		protected virtual IMvxViewPresenter ViewPresenter
			=> Mvx.IoCProvider.Resolve<IMvxViewPresenter>();

		public Task Navigate<TViewModel>() where TViewModel : IMvxViewModel
			=> Show(_viewModelLoader.LoadViewModel(new MvxViewModelRequest(typeof(TViewModel)), null));

		public Task Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel<TParameter>
			=> Show(_viewModelLoader.LoadViewModel(new MvxViewModelRequest(typeof(TViewModel)), param, null));

		public Task<TResult> Navigate<TViewModel, TResult>() where TViewModel : IMvxViewModelResult<TResult>
			=> ShowForResult<TResult>(_viewModelLoader.LoadViewModel(new MvxViewModelRequest(typeof(TViewModel)), null));

		public Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param) where TViewModel : IMvxViewModel<TParameter, TResult>
			=> ShowForResult<TResult>(_viewModelLoader.LoadViewModel(new MvxViewModelRequest(typeof(TViewModel)), param, null));

		public Task<bool> Close(IMvxViewModel viewModel)
			=> ViewPresenter.Close(viewModel);

		/// <summary>
		/// Closes the view first and then hands the result to the navigating caller. The completion
		/// is taken off the view model before closing, so that its ViewDestroy, which completes a
		/// still pending one with a default or cancels it, does not overtake the result.
		/// </summary>
		public async Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result)
		{
			var closeCompletion = viewModel.CloseCompletionSource;
			viewModel.CloseCompletionSource = null;

			var closed = await Close(viewModel).ConfigureAwait(false);
			closeCompletion?.TrySetResult(result);
			return closed;
		}

		private Task<bool> Show(IMvxViewModel viewModel)
			=> ViewPresenter.Show(new MvxViewModelInstanceRequest(viewModel));

		/// <summary>
		/// A view model closed without a result (its completion cancelled) gives default(TResult).
		/// </summary>
		private async Task<TResult> ShowForResult<TResult>(IMvxViewModel viewModel)
		{
			var closeCompletion = new TaskCompletionSource<object>();
			((IMvxViewModelResult<TResult>)viewModel).CloseCompletionSource = closeCompletion;

			await Show(viewModel).ConfigureAwait(false);
			try
			{
				return (TResult)await closeCompletion.Task.ConfigureAwait(false);
			}
			catch (OperationCanceledException)
			{
				return default;
			}
		}
	}
}
