// Stand-in for MvvmCross (not available from any registry here): the view-model base with its
// lifecycle methods, all empty until overridden.
using System.Threading.Tasks;

namespace MvvmCross.ViewModels
{
	public abstract class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
	{
		public virtual void ViewCreated()
		{
		}

		public virtual void ViewAppearing()
		{
		}

		public virtual void ViewAppeared()
		{
		}

		public virtual void ViewDisappearing()
		{
		}

		public virtual void ViewDisappeared()
		{
		}

		public virtual void ViewDestroy(bool viewFinishing = true)
		{
		}

		public virtual void Prepare()
		{
		}

		public virtual Task Initialize()
			=> Task.CompletedTask;

		public MvxNotifyTask InitializeTask { get; set; }

		protected virtual void SaveStateToBundle(IMvxBundle bundle)
		{
		}

		protected virtual void ReloadFromBundle(IMvxBundle state)
		{
		}
	}
}
