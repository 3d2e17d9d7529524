/*
 * Shows sync progress for SyncViewModel. OnCreate binds the header, progress text, percentage text
 * and bar, cancel button, spinner and error text. Back navigation is allowed only when the view
 * model permits it or no view model is set.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using AlsaNix.Core.Converter;
using AlsaNix.Core.ViewModels;
using Prinonor.Common.MvvmCross;

using Resource = AlsaNix.Droid.Resource;

namespace AlsaNix.Droid.Activities
{
    [MvxActivityPresentation]
    [Activity(Icon = "@mipmap/ic_launcher", Theme = "@style/AppTheme", Name = "alsanix.droid.activities.SyncActivity", ScreenOrientation = ScreenOrientation.Sensor, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize, AlwaysRetainTaskState = true)]
    public class SyncActivity : BaseActivity<SyncViewModel>
    {
        protected override int ContentLayout => Resource.Layout.SyncActivity;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Find views:
            var header = FindViewById<TextView>(Resource.Id.sync_Header);
            var progress = FindViewById<TextView>(Resource.Id.sync_progress);
            var progressPercentage = FindViewById<TextView>(Resource.Id.sync_progress_percentage);
            var progressBar = FindViewById<ProgressBar>(Resource.Id.sync_progress_bar);
            var cancelButton = FindViewById<Button>(Resource.Id.sync_cancelbutton);
            var errorText = FindViewById<TextView>(Resource.Id.sync_errortext);
            var progressSpinner = FindViewById<ProgressBar>(Resource.Id.sync_progressspinner);

            // The views are looked up after the base call has inflated the layout, and the
            // bindings take effect on Apply.
            var set = this.CreateBindingSet<SyncActivity, SyncViewModel>();
            set.Bind(header).To(vm => vm.HeaderText).OneTime();
            // The same ProgressPercentage feeds this text, through a display converter, and the
            // bar's integer Progress below.
            set.Bind(progressPercentage).To(vm => vm.ProgressPercentage).WithConversion(new PercentageToDisplayValueConverter());
            set.Bind(progress).To(vm => vm.ProgressText);
            set.Bind(progressBar).For(p => p.Progress).To(vm => vm.ProgressPercentage).WithConversion(new PercentageToIntValueConverter());
            set.Bind(cancelButton).For(b => b.Text).To(vm => vm.CancelText).OneWay();
            // CancelButtonVisible drives Enabled rather than Visibility, so the button stays on
            // screen either way.
            set.Bind(cancelButton).For(b => b.Enabled).To(vm => vm.CancelButtonVisible).OneWay();
            // Without For, the button's default click binding runs CancelCommand.
            set.Bind(cancelButton).To(vm => vm.CancelCommand).OneWay();
            // The named Visibility converter turns the view-model value into the spinner's
            // visibility.
            set.Bind(progressSpinner).For(spinner => spinner.Visibility).To(vm => vm.SyncSpinnerVisibility).WithConversion(ConverterNames.Visibility);
            set.Bind(errorText).To(vm => vm.ErrorText);
            set.Apply();
        }

        public override void OnBackPressed()
        {
            // When the view model refuses, the press is swallowed and the screen stays open.
            if (ViewModel == null || ViewModel.BackNavigationAllowed())
            {
                base.OnBackPressed();
            }
        }
    }
}
