/*
 * Non-cancelable dialog for choosing which log levels to include, from trace through error.
 * BindView finds five checkboxes and a close button in the content_logfilter layout and binds them
 * in a single set. Each checkbox label is read once, while its checked state follows the matching
 * view model flag, and the button runs the view model's close command. The back key and taps
 * outside do not dismiss the dialog, so that command is the way out shown here.
 */
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using AlsaNix.Core.ViewModels;

namespace AlsaNix.Droid.Fragments.Dialog
{
    [MvxDialogFragmentPresentation(Cancelable = false)]
    [Register(nameof(LogFilterDialogView))]
    public class LogFilterDialogView : BaseLoadingDialogView<LogFilterViewModel>
    {
        public LogFilterDialogView() => ContentLayout = Resource.Layout.content_logfilter;

        protected LogFilterDialogView(System.IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        protected override void BindView(View view)
        {
            var checkTrace = view.FindViewById<AppCompatCheckBox>(Resource.Id.CheckTrace);
            var checkDebug = view.FindViewById<AppCompatCheckBox>(Resource.Id.CheckDebug);
            var checkInfo = view.FindViewById<AppCompatCheckBox>(Resource.Id.CheckInfo);
            var checkWarning = view.FindViewById<AppCompatCheckBox>(Resource.Id.CheckWarning);
            var checkError = view.FindViewById<AppCompatCheckBox>(Resource.Id.CheckError);

            var closeCommandButton = view.FindViewById<Button>(Resource.Id.CloseCommandButton);

            var set = this.CreateBindingSet<LogFilterDialogView, LogFilterViewModel>();

            set.Bind(checkTrace).For(c => c.Text).To(vm => vm.CheckTraceText).OneTime();
            set.Bind(checkTrace).For(c => c.Checked).To(vm => vm.CheckTrace);

            set.Bind(checkDebug).For(c => c.Text).To(vm => vm.CheckDebugText).OneTime();
            set.Bind(checkDebug).For(c => c.Checked).To(vm => vm.CheckDebug);

            set.Bind(checkInfo).For(c => c.Text).To(vm => vm.CheckInfoText).OneTime();
            set.Bind(checkInfo).For(c => c.Checked).To(vm => vm.CheckInfo);

            set.Bind(checkWarning).For(c => c.Text).To(vm => vm.CheckWarningText).OneTime();
            set.Bind(checkWarning).For(c => c.Checked).To(vm => vm.CheckWarning);

            set.Bind(checkError).For(c => c.Text).To(vm => vm.CheckErrorText).OneTime();
            set.Bind(checkError).For(c => c.Checked).To(vm => vm.CheckError);

            // Unlike the checkbox labels, the button caption is not marked one-time, so it follows
            // later changes to CloseCommandText.
            set.Bind(closeCommandButton).For(b => b.Text).To(vm => vm.CloseCommandText);
            set.Bind(closeCommandButton).To(vm => vm.CloseCommand);

            set.Apply();
        }
    }
}
