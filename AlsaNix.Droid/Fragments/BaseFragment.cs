using Android.OS;
using Android.Views;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;

using AlsaNix.Core.ViewModels.Base;

using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace AlsaNix.Droid.Fragments
{
	/// <summary>
	/// Base of the app's fragments: subclasses set the layout and, for the host activity's toolbar,
	/// the menu and whether it shows the view model's title.
	/// </summary>
	public abstract class BaseFragment<TViewModel> : MvxFragment<TViewModel>
		where TViewModel : BaseViewModel
	{
		/// <summary>
		/// Set in the subclass's constructor, before the view is created.
		/// </summary>
		public int ContentLayout { get; set; }

		/// <summary>
		/// The toolbar menu while this fragment is shown; 0 for none.
		/// </summary>
		public int MenuLayout { get; set; }

		public bool ShowToolbarTitle { get; set; }

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			this.EnsureBindingContextIsSet();

			return this.BindingInflate(ContentLayout, null);
		}

		/// <summary>
		/// Runs each time the view is made, so a fragment that comes back from the back stack takes
		/// the toolbar over again.
		/// </summary>
		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			SetupToolbar();
		}

		/// <summary>
		/// Adjusts the items of the inflated menu; does nothing unless overridden.
		/// </summary>
		protected virtual void CustomizeMenu(IMenu menu)
		{
		}

		private void SetupToolbar()
		{
			var toolbar = Activity?.FindViewById<Toolbar>(Resource.Id.toolbar);
			// Hosts without a toolbar (the login screen) are skipped.
			if (toolbar == null)
			{
				return;
			}

			toolbar.Menu.Clear();
			if (MenuLayout != 0)
			{
				toolbar.InflateMenu(MenuLayout);
				CustomizeMenu(toolbar.Menu);
			}

			if (ShowToolbarTitle)
			{
				var set = this.CreateBindingSet<BaseFragment<TViewModel>, TViewModel>();
				set.Bind(toolbar).For(t => t.Title).To(vm => vm.Title);
				set.Apply();
			}
		}
	}
}
