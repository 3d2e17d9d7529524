/*
 * Shows a dialog where a new caregiver's details are entered, bound to a CaregiverCreateViewModel
 * that the opening screen supplies as DataContext. OnCreateDialog inflates the form with binding
 * support, wraps it in an AlertDialog with a translated title, and calls Bind to connect each
 * field, hint and the save button to view-model properties. Saving awaits the confirmation command
 * and then dismisses the dialog. Cancelling runs the cancelled command instead. Bindings are
 * cleared when the fragment is destroyed.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

using AndroidX.AppCompat.App;

using MvvmCross.Base;
using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Bindings.SourceSteps;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.ViewModels;

using AlsaNix.Droid.Controls;
using AlsaNix.Droid.Utility;
using AlsaNix.Core.ViewModels;

namespace AlsaNix.Droid.Fragments
{
	public class CaregiverCreateFragment : MvxAppCompatDialogFragment<CaregiverCreateViewModel>
	{
		public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			// Sets up the binding context that BindingInflate and CreateBindingSet both rely on,
			// so it has to run before either of them.
			this.EnsureBindingContextIsSet();
			
			// The parent is null because the view goes into the dialog built below, not into an
			// existing container.
			var view = this.BindingInflate(Resource.Layout.fragment_caregiver_create, null);

			var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(Activity);

			// Set Title.
			builder.SetTitle(ViewModel.TextSource.GetText("caregiver_create_title"));

			builder.SetView(view);
			// The fragment is its own cancel listener, so a back press or tap outside the dialog
			// reaches the OnCancel override further down.
			builder.SetOnCancelListener(this);

			// Bindings are set on the inflated view before the dialog is created and returned.
			Bind(view);

			return builder.Create();
		}

		private void Bind(View view)
		{
			var lastNameLayout = view.FindViewById<Google.Android.Material.TextField.TextInputLayout>(Resource.Id.last_name_layout);
			var lastNameValue = view.FindViewById<Google.Android.Material.TextField.TextInputEditText>(Resource.Id.last_name_value);
			var firstNameLayout = view.FindViewById<Google.Android.Material.TextField.TextInputLayout>(Resource.Id.first_name_layout);
			var firstNameValue = view.FindViewById<Google.Android.Material.TextField.TextInputEditText>(Resource.Id.first_name_value);
			var birthDateLayout = view.FindViewById<Google.Android.Material.TextField.TextInputLayout>(Resource.Id.birthday_layout);
			var birthDateValue = view.FindViewById<Google.Android.Material.TextField.TextInputEditText>(Resource.Id.birthday_value);
			var civilStateLayout = view.FindViewById<Google.Android.Material.TextField.TextInputLayout>(Resource.Id.civil_state_layout);
			var civilStateValue = view.FindViewById<Google.Android.Material.TextField.TextInputEditText>(Resource.Id.civil_state_value);
			var relationshipLayout = view.FindViewById<Google.Android.Material.TextField.TextInputLayout>(Resource.Id.relationship_layout);
			var relationshipValue = view.FindViewById<Google.Android.Material.TextField.TextInputEditText>(Resource.Id.relationship_value);
			var cohabitantLayout = view.FindViewById<Google.Android.Material.TextField.TextInputLayout>(Resource.Id.cohabitant_layout);
			var cohabitantValue = view.FindViewById<Google.Android.Material.TextField.TextInputEditText>(Resource.Id.cohabitant_value);
			var professionLayout = view.FindViewById<Google.Android.Material.TextField.TextInputLayout>(Resource.Id.profession_layout);
			var professionValue = view.FindViewById<Google.Android.Material.TextField.TextInputEditText>(Resource.Id.profession_value);
			var button = view.FindViewById<Button>(Resource.Id.caregiver_create_button);
			
			// Saving is handled in code rather than bound as a command, so that Dismiss runs only
			// after the confirmation command has finished.
			button.Click += SaveButtonOnClick;

			var bindingSet = this.CreateBindingSet<CaregiverCreateFragment, CaregiverCreateViewModel>();

			// Hints are bound OneTime, so they are read once and later changes to the hint
			// properties are not shown.
			bindingSet.Bind(lastNameLayout).For(i => i.Hint).To(vm => vm.LastNameHint).OneTime();
			// No mode is given here, so the value bindings use the framework's default mode for
			// Text.
			bindingSet.Bind(lastNameValue).For(i => i.Text).To(vm => vm.LastName);
			bindingSet.Bind(firstNameLayout).For(i => i.Hint).To(vm => vm.FirstNameHint).OneTime();
			bindingSet.Bind(firstNameValue).For(i => i.Text).To(vm => vm.FirstName);
			// Tapping the birthday field runs SelectBirthdayCommand, and the next binding shows
			// the resulting BirthDateString in the same field.
			bindingSet.Bind(birthDateValue).For(i => i.BindClick()).To(vm => vm.SelectBirthdayCommand);
			bindingSet.Bind(birthDateValue).For(i => i.Text).To(vm => vm.BirthDateString);
			bindingSet.Bind(civilStateLayout).For(i => i.Hint).To(vm => vm.CivilStateHint).OneTime();
			bindingSet.Bind(civilStateValue).For(i => i.Text).To(vm => vm.CivilState);
			bindingSet.Bind(relationshipLayout).For(i => i.Hint).To(vm => vm.RelationshipHint).OneTime();
			bindingSet.Bind(relationshipValue).For(i => i.Text).To(vm => vm.Relationship);
			bindingSet.Bind(cohabitantLayout).For(i => i.Hint).To(vm => vm.CohabitantHint).OneTime();
			bindingSet.Bind(cohabitantValue).For(i => i.Text).To(vm => vm.Cohabitant);
			bindingSet.Bind(professionLayout).For(i => i.Hint).To(vm => vm.ProfessionHint).OneTime();
			bindingSet.Bind(professionValue).For(i => i.Text).To(vm => vm.Profession);
			bindingSet.Bind(button).For(b => b.Text).To(vm => vm.SaveButtonText);
			// The button stays disabled while CanSave is false.
			bindingSet.Bind(button).For(b => b.Enabled).To(vm => vm.CanSave);

			// None of the bindings above take effect until Apply is called.
			bindingSet.Apply();
		}

		/// <summary>
		/// Dismiss waits for ConfirmationCommand to complete. If the command throws, the dialog is
		/// not dismissed.
		/// </summary>
		private async void SaveButtonOnClick(object sender, System.EventArgs e)
		{
			await ViewModel.ConfirmationCommand.ExecuteAsync();

			Dismiss();
		}

		/// <summary>
		/// Closing through Dismiss does not call OnCancel, so CancelledCommand runs only on a real
		/// cancel.
		/// </summary>
		public override void OnCancel(IDialogInterface dialog)
		{
			base.OnCancel(dialog);

			ViewModel.CancelledCommand.Execute();
		}

		public override void OnDestroy()
		{
			// Bindings are cleared only when a binding context was created.
			if (BindingContext != null)
			{
				this.ClearAllBindings();
			}

			base.OnDestroy();
		}
	}
}
