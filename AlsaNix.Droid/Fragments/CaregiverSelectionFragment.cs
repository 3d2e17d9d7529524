/*
 * Lists contact persons for selection and opens a CaregiverCreateFragment dialog whenever the view
 * model raises its dialog interaction. OnViewCreated binds DialogInteraction to the Interaction
 * property once. The setter subscribes to Requested, and each request shows a new dialog that uses
 * the supplied view model. Any tap on the toolbar action item runs NewContactPersonCommand.
 */
using Android.Graphics;
using Android.OS;
using Android.Views;

using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;

using Prinonor.Common.Mono;

using MvvmCross.Base;
using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;

using AlsaNix.Droid.Activities;
using AlsaNix.Droid.Utility;
using AlsaNix.Core.ViewModels;

using ArrayAdapter = Android.Widget.ArrayAdapter;

namespace AlsaNix.Droid.Fragments
{
	[MvxFragmentPresentation(AddToBackStack = true, FragmentContentId = Resource.Id.content_frame, EnterAnimation = Resource.Animation.fastfade_in, ExitAnimation = Resource.Animation.fastfade_out, PopEnterAnimation = Resource.Animation.fastfade_in, PopExitAnimation = Resource.Animation.fastfade_out)]
	public class CaregiverSelectionFragment : BaseFragment<CaregiverSelectionViewModel>, IToolbarClickHandler
	{
		private IMvxInteraction<CaregiverCreateViewModel> _interaction;

		[Preserve]
		public CaregiverSelectionFragment()
		{
			ContentLayout = Resource.Layout.fragment_caregiver_selection;
			MenuLayout = Resource.Menu.toolbar_menu_action;
			ShowToolbarTitle = true;
		}

		public IMvxInteraction<CaregiverCreateViewModel> Interaction
		{
			get { return _interaction; }
			// The setter unsubscribes from the previous interaction before subscribing to the new
			// one, so a rebinding does not show two dialogs for one request.
			set
			{
				if (_interaction != null)
				{
					_interaction.Requested -= OnInteractionRequested;
				}
				_interaction = value;
				_interaction.Requested += OnInteractionRequested;
			}
		}

		private void OnInteractionRequested(object sender, MvxValueEventArgs<CaregiverCreateViewModel> e)
		{
			var fragment = new CaregiverCreateFragment()
			{
				DataContext = e.Value
			};
			// The dialog is shown through ChildFragmentManager with no tag, so it is owned by this
			// fragment.
			fragment.Show(ChildFragmentManager, null);
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			// Vector drawables from resources are enabled before the base class inflates the
			// layout.
			AppCompatDelegate.CompatVectorFromResourcesEnabled = true;

			base.OnViewCreated(view, savedInstanceState);

			var recyclerView = view.FindViewById<MvxRecyclerView>(Resource.Id.listView);
			recyclerView.ItemTemplateId = Resource.Layout.list_template_contact_person;

			var bindingset = this.CreateBindingSet<CaregiverSelectionFragment, CaregiverSelectionViewModel>();
			// Because this binding is OneTime, a later replacement of DialogInteraction on the
			// view model is not picked up.
			bindingset.Bind(this).For(r => r.Interaction).To(vm => vm.DialogInteraction).OneTime();
			bindingset.Bind(recyclerView).For(r => r.ItemsSource).To(vm => vm.Items).OneTime();
			bindingset.Bind(recyclerView).For(r => r.ItemClick).To(vm => vm.ItemClickedCommand).OneTime();
			bindingset.Apply();
		}

		protected override void CustomizeMenu(IMenu menu)
		{
			var createItem = menu.FindItem(Resource.Id.menu_aktion);
			createItem?.SetTitle(ViewModel.TextSource.GetText("questionnaire_create_new"));
		}

		/// <summary>
		/// The item id is not checked, so any toolbar click counts as "create new". The command is
		/// started without being awaited, and the method returns true at once.
		/// </summary>
		public bool OnClick(IMenuItem item)
		{
			if (ViewModel == null)
				return false;

			ViewModel.NewContactPersonCommand.ExecuteAsync();
			return true;
		}
	}
}
