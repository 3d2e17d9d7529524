/*
 * Lists the available forms and lets the user start a new one. Item clicks and long clicks go to
 * view-model commands. The toolbar action opens an AlertDialog that lists ViewModel.Forms, and
 * picking an entry runs NewFormCommand with that entry's index.
 */
using Android.OS;
using Android.Views;

using AndroidX.AppCompat.App;

using Prinonor.Common.Mono;

using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Droid.Support.V7.RecyclerView.ItemTemplates;
using MvvmCross.Platforms.Android.Presenters.Attributes;

using AlsaNix.Droid.Activities;
using AlsaNix.Droid.Controls.RecyclerView;
using AlsaNix.Droid.Utility;
using AlsaNix.Core.ViewModels.Questionnare;

namespace AlsaNix.Droid.Fragments
{
	[MvxFragmentPresentation(AddToBackStack = true, FragmentContentId = Resource.Id.content_frame, EnterAnimation = Resource.Animation.fastfade_in, ExitAnimation = Resource.Animation.fastfade_out, PopEnterAnimation = Resource.Animation.fastfade_in, PopExitAnimation = Resource.Animation.fastfade_out)]
	public class FormSelectionFragment : BaseFragment<FormSelectionViewModel>, IToolbarClickHandler
	{
		[Preserve]
		public FormSelectionFragment()
		{
			// This reuses the caregiver selection layout, so the same listView id has to be
			// present in it.
			ContentLayout = Resource.Layout.fragment_caregiver_selection;
			MenuLayout = Resource.Menu.toolbar_menu_action;
			ShowToolbarTitle = true;

		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			AppCompatDelegate.CompatVectorFromResourcesEnabled = true;

			base.OnViewCreated(view, savedInstanceState);


			var recyclerView = view.FindViewById<MvxRecyclerView>(Resource.Id.listView);
			recyclerView.ItemTemplateId = Resource.Layout.list_item_no_icon;

			var bindingset = this.CreateBindingSet<FormSelectionFragment, FormSelectionViewModel>();
			bindingset.Bind(recyclerView).For(r => r.ItemsSource).To(vm => vm.Items).OneTime();
			bindingset.Bind(recyclerView).For(r => r.ItemClick).To(vm => vm.ItemClickedCommand).OneTime();
			bindingset.Bind(recyclerView).For(r => r.ItemLongClick).To(vm => vm.ItemLongClickedCommand).OneTime();
			bindingset.Apply();
		}

		protected override void CustomizeMenu(IMenu menu)
		{
			var createItem = menu.FindItem(Resource.Id.menu_aktion);
			createItem?.SetTitle(ViewModel.TextSource.GetText("questionnaire_create_new"));
		}

		public bool OnClick(IMenuItem item)
		{
			if (ViewModel == null)
			{
				return false;
			}

			// The variable is declared before it is assigned so the click delegate can capture it.
			// The delegate reads it only after Create has assigned it.
			AndroidX.AppCompat.App.AlertDialog alert = null;
			string[] items = ViewModel.Forms;

			alert = new AlertDialog.Builder(Activity)
				.SetTitle(ViewModel.TextSource.GetText("questionnaire_create_select_formtype"))
				.SetItems(items, async delegate (object sender, Android.Content.DialogClickEventArgs args)
					{
						// args.Which is the zero-based position in items, so tapping the third
						// form passes 2. The dialog is dismissed and disposed only after the
						// command completes.
						await ViewModel.NewFormCommand.ExecuteAsync(args.Which);
						alert?.Dismiss();
						alert?.Dispose();
					})    // select the event handler to manage when the user clicks.
				.Create();
			
			alert.Show();
			return true;
		}
	}
}
