using Prinonor.MvvmCross.Plugins.Localisation.ViewModels;

namespace AlsaNix.Core.ViewModels.Base
{
	/// <summary>
	/// Base of the app's view models: texts through TextSource, and the title, the asynchronous
	/// initialisation and the view and bundle hooks of the MvvmCross view model below it.
	/// </summary>
	public abstract class BaseViewModel : LocalizedViewModel
	{
	}
}
