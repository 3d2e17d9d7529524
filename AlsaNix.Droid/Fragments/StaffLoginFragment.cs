/*
 * Shows the staff login screen without adding it to the back stack, and leaves all its view
 * binding to LoginBinder.
 */
using Android.Content;
using Android.OS;
using Android.Views;

using MvvmCross.Platforms.Android.Presenters.Attributes;

using AlsaNix.Droid.Utility;
using AlsaNix.Droid.Fragments;
using AlsaNix.Core.ViewModels;

namespace AlsaNix.Droid.Fragments
{
	[MvxFragmentPresentation(AddToBackStack = false, FragmentContentId = Resource.Id.content_frame, EnterAnimation = Resource.Animation.fade_in, ExitAnimation = Resource.Animation.fade_out)]
	public class StaffLoginFragment : BaseFragment<StaffLoginViewModel>
	{
		public StaffLoginFragment()
		{
			ContentLayout = Resource.Layout.fragment_login;
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);
			
			// Binding happens after the base class has set up the view.
			LoginBinder.BindLoginView(this, view);
		}
	}
}
