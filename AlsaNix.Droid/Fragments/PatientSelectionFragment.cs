/*
 * Shows a searchable patient list as a top-level screen inside the MainViewModel activity. Search
 * text is bound continuously, and item clicks go to ItemClickCommand. The overflow menu maps sync,
 * log and logout to their view-model commands.
 */
using Android.OS;
using Android.Views;

using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Presenters.Attributes;

using AlsaNix.Droid.Activities;
using AlsaNix.Droid.Utility;
using AlsaNix.Core.ViewModels;

namespace AlsaNix.Droid.Fragments
{
	/// <summary>
	/// AddToBackStack is false, so back navigation does not return to an earlier content fragment
	/// from here.
	/// </summary>
	[MvxFragmentPresentation(AddToBackStack = false, FragmentContentId = Resource.Id.content_frame, ActivityHostViewModelType = typeof(MainViewModel), EnterAnimation = Resource.Animation.fastfade_in, ExitAnimation = Resource.Animation.fastfade_out, PopEnterAnimation = Resource.Animation.fastfade_in, PopExitAnimation = Resource.Animation.fastfade_out)]
	public class PatientSelectionFragment : BaseFragment<PatientSelectionViewModel>, IToolbarClickHandler
	{
		public PatientSelectionFragment()
		{
			ContentLayout = Resource.Layout.fragment_patient_selection;
			MenuLayout = Resource.Menu.toolbar_menu_overflow;

			ShowToolbarTitle = true;
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			var recyclerView = view.FindViewById<MvxRecyclerView>(Resource.Id.listView);
			var searchText = view.FindViewById<Android.Widget.EditText>(Resource.Id.editText);
			recyclerView.ItemTemplateId = Resource.Layout.list_template_contact_person;
			
			var bindingset = this.CreateBindingSet<PatientSelectionFragment, PatientSelectionViewModel>();
			bindingset.Bind(recyclerView).For(r => r.ItemsSource).To(vm => vm.Items).OneTime();
			bindingset.Bind(recyclerView).For(r => r.ItemClick).To(vm => vm.ItemClickCommand).OneTime();
			// This binding is not OneTime, so typed text keeps flowing to SearchText.
			bindingset.Bind(searchText).For(r => r.Text).To(vm => vm.SearchText);
			bindingset.Bind(searchText).For(r => r.Hint).To(vm => vm.SearchTextHint).OneTime();
			bindingset.Apply();
		}


		protected override void CustomizeMenu(IMenu menu)
		{
			var logItem = menu.FindItem(Resource.Id.memu_log);
			// Because of the null-conditional, a missing ViewModel leaves the titles set to null.
			logItem?.SetTitle(ViewModel?.LogCommandTitle);
			var logoutItem = menu.FindItem(Resource.Id.menu_logout);
			logoutItem?.SetTitle(ViewModel?.LogoutCommandTitle);
		}

		public bool OnClick(IMenuItem item)
		{
			// Unknown item ids fall through and return false, which leaves those clicks unhandled.
			switch (item.ItemId)
			{
				case Resource.Id.menu_sync:
					ViewModel?.SyncCommand.Execute();
					return true;
				case Resource.Id.memu_log:
					ViewModel?.LogCommand.Execute();
					return true;
				case Resource.Id.menu_logout:
					ViewModel?.LogoutCommand.Execute();
					return true;
			}
			return false;
		}
	}
}
