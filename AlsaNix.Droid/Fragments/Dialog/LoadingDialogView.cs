/*
 * Non-cancelable dialog that shows a loading message from LoadingDialogViewModel in the
 * content_loading layout, in addition to the title binding supplied by the base dialog.
 */
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using AlsaNix.Core.ViewModels.Dialog;

namespace AlsaNix.Droid.Fragments.Dialog
{
    [MvxDialogFragmentPresentation(Cancelable = false)]
    [Register(nameof(LoadingDialogView))]
    public class LoadingDialogView : BaseLoadingDialogView<LoadingDialogViewModel>
    {
        public LoadingDialogView() => ContentLayout = Resource.Layout.content_loading;

        protected LoadingDialogView(System.IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        protected override void BindView(View view)
        {
            var loadingText = view.FindViewById<TextView>(Resource.Id.LoadingText);

            var set = this.CreateBindingSet<LoadingDialogView, LoadingDialogViewModel>();

            // The message is read once, so later changes to it on the view model do not update the
            // text.
            set.Bind(loadingText).To(vm => vm.Message).OneTime();

            set.Apply();
        }
    }
}
