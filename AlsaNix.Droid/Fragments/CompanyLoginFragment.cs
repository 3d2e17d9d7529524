/*
 * Login screen fragment that inflates the company login layout and binds its widgets to
 * CompanyLoginViewModel. Once the base fragment has handled view creation, BindView looks up the
 * widgets by id and builds one binding set. Hints and button text are read a single time, the two
 * ID inputs bind to CompanyId and StaffId, and the button runs the login command. It is presented
 * with fade animations into a replaceable content frame and kept off the back stack.
 */
using Android.OS;
using Android.Widget;
using Google.Android.Material.TextField;
using Prinonor.Common.Mono;
using Prinonor.Common.MvvmCross;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using AlsaNix.Core.ViewModels;
using Android.Views;
using AlsaNix.Droid.Fragments;
using MvvmCross.Binding.BindingContext;

namespace AlsaNix.Droid.Fragments
{
    [MvxFragmentPresentation(AddToBackStack = false, FragmentContentId = Resource.Id.content_frame_replace, EnterAnimation = Resource.Animation.fade_in, ExitAnimation = Resource.Animation.fade_out)]
    public class CompanyLoginFragment : BaseFragment<CompanyLoginViewModel>
    {
        [Preserve]
        public CompanyLoginFragment() => ContentLayout = Resource.Layout.fragment_companylogin;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            BindView(view);
        }

        private void BindView(View view)
        {
            var loginButton = view.FindViewById<Button>(Resource.Id.LoginButton);

            var companyIdInputLayout = view.FindViewById<TextInputLayout>(Resource.Id.CompanyId);
            var companyIdInput = view.FindViewById<TextInputEditText>(Resource.Id.CompanyIdInput);

            var staffIdInputLayout = view.FindViewById<TextInputLayout>(Resource.Id.StaffId);
            var staffIdInput = view.FindViewById<TextInputEditText>(Resource.Id.StaffIdInput);

            var errorText = view.FindViewById<TextView>(Resource.Id.ErrorText);

            var progressBar = view.FindViewById<ProgressBar>(Resource.Id.ProgressBar);

            var set = this.CreateBindingSet<CompanyLoginFragment, CompanyLoginViewModel>();

            set.Bind(companyIdInputLayout).For(i => i.Hint).To(vm => vm.CompanyIdHint).OneTime();
            set.Bind(companyIdInput).For(i => i.Text).To(vm => vm.CompanyId);

            set.Bind(staffIdInputLayout).For(i => i.Hint).To(vm => vm.StaffIdHint).OneTime();
            set.Bind(staffIdInput).For(i => i.Text).To(vm => vm.StaffId);

            set.Bind(loginButton).For(b => b.Text).To(vm => vm.LoginText).OneTime();
            set.Bind(loginButton).To(vm => vm.LoginCommand);

            set.Bind(errorText).To(vm => vm.ErrorText);

            // The loading flag passes through the shared visibility converter, which turns the
            // boolean into a View visibility value for the progress bar.
            set.Bind(progressBar).For(pb => pb.Visibility).To(vm => vm.IsLoading).WithConversion(ConverterNames.Visibility);

            // None of the bindings declared on the set take effect until Apply runs.
            set.Apply();
        }
    }
}
