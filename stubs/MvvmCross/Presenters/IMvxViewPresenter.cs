// Stand-in for MvvmCross (not available from any registry here): shows and closes views. The
// platform registers the presenter; the navigation service resolves it on every call.
using System;
using System.Threading.Tasks;
using MvvmCross.ViewModels;

namespace MvvmCross.Presenters
{
	public interface IMvxViewPresenter
	{
		Task<bool> Show(MvxViewModelRequest request);

		Task<bool> Close(IMvxViewModel viewModel);
	}
}

namespace MvvmCross.Presenters.Attributes
{
	/// <summary>
	/// Base of the platform's presentation attributes, so a presenter finds any of them on a view.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public abstract class MvxBasePresentationAttribute : Attribute
	{
	}
}
