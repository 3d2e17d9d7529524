// Stand-in for MvvmCross (not available from any registry here): the view-model contracts. The view
// calls the View* lifecycle methods; IMvxViewModelLoader calls Prepare and starts Initialize.
using System.Threading.Tasks;

namespace MvvmCross.ViewModels
{
	public interface IMvxViewModel
	{
		void ViewCreated();

		void ViewAppearing();

		void ViewAppeared();

		void ViewDisappearing();

		void ViewDisappeared();

		void ViewDestroy(bool viewFinishing = true);

		void Prepare();

		Task Initialize();

		MvxNotifyTask InitializeTask { get; set; }
	}

	public interface IMvxViewModel<in TParameter> : IMvxViewModel
	{
		void Prepare(TParameter parameter);
	}

	/// <summary>
	/// The navigation service sets CloseCompletionSource before showing the view model and awaits it
	/// for the result.
	/// </summary>
	public interface IMvxViewModelResult<TResult> : IMvxViewModel
	{
		TaskCompletionSource<object> CloseCompletionSource { get; set; }
	}

	public interface IMvxViewModel<in TParameter, TResult> : IMvxViewModel<TParameter>, IMvxViewModelResult<TResult>
	{
	}
}
