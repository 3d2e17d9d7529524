using Android.Views;
using Android.Widget;

using Google.Android.Material.TextField;

using MvvmCross.Binding.BindingContext;

using Prinonor.Common.MvvmCross;

using AlsaNix.Core.ViewModels;

namespace AlsaNix.Droid.Utility
{
	/// <summary>
	/// Binds the staff login form, which the login screen and the login popup share.
	/// </summary>
	public static class LoginBinder
	{
		/// <summary>
		/// The view holds the ids of fragment_login (and dialog_stafflogin); the owner's view model is
		/// a <see cref="StaffLoginViewModel"/>.
		/// </summary>
		public static void BindLoginView<TOwner>(TOwner owner, View view)
			where TOwner : class, IMvxBindingContextOwner
		{
			var staffIdLayout = view.FindViewById<TextInputLayout>(Resource.Id.StaffId);
			var staffIdInput = view.FindViewById<TextInputEditText>(Resource.Id.StaffIdInput);
			var staffNameLayout = view.FindViewById<TextInputLayout>(Resource.Id.StaffName);
			var staffNameInput = view.FindViewById<TextInputEditText>(Resource.Id.StaffNameInput);
			var passwordLayout = view.FindViewById<TextInputLayout>(Resource.Id.Password);
			var passwordInput = view.FindViewById<TextInputEditText>(Resource.Id.PasswordInput);
			var errorText = view.FindViewById<TextView>(Resource.Id.ErrorText);
			var progressBar = view.FindViewById<ProgressBar>(Resource.Id.ProgressBar);
			var loginButton = view.FindViewById<Button>(Resource.Id.LoginButton);
			var versionText = view.FindViewById<TextView>(Resource.Id.VersionText);

			var set = owner.CreateBindingSet<TOwner, StaffLoginViewModel>();

			set.Bind(staffIdLayout).For(i => i.Hint).To(vm => vm.StaffIdHint).OneTime();
			// The ID field is hidden where the staff member is already known (the login popup).
			set.Bind(staffIdLayout).For(i => i.Visibility).To(vm => vm.StaffIdVisible).WithConversion(ConverterNames.Visibility);
			set.Bind(staffIdInput).For(i => i.Text).To(vm => vm.StaffId);

			// The name only shows whom the entered ID belongs to, so it is never written back.
			set.Bind(staffNameLayout).For(i => i.Hint).To(vm => vm.StaffNameHint).OneTime();
			set.Bind(staffNameInput).For(i => i.Text).To(vm => vm.StaffName).OneWay();

			set.Bind(passwordLayout).For(i => i.Hint).To(vm => vm.PasswordHint).OneTime();
			set.Bind(passwordInput).For(i => i.Text).To(vm => vm.Password);

			set.Bind(errorText).To(vm => vm.ErrorText);
			set.Bind(progressBar).For(pb => pb.Visibility).To(vm => vm.IsLoading).WithConversion(ConverterNames.Visibility);

			set.Bind(loginButton).For(b => b.Text).To(vm => vm.LoginText).OneTime();
			set.Bind(loginButton).To(vm => vm.LoginCommand);

			set.Bind(versionText).To(vm => vm.VersionText).OneTime();

			set.Apply();
		}
	}
}
