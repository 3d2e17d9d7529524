// Stand-in for MvvmCross (not available from any registry here): a view bound to a view model.
using MvvmCross.ViewModels;

namespace MvvmCross.Views
{
	public interface IMvxView
	{
		object DataContext { get; set; }

		IMvxViewModel ViewModel { get; set; }
	}
}
