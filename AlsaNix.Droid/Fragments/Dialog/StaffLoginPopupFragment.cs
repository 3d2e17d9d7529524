/*
 * Cancelable staff login dialog that inflates the dialog_stafflogin layout and hands its widget
 * binding to the shared LoginBinder helper, while the base dialog binds the title.
 */
using Android.Runtime;
using Android.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using AlsaNix.Core.ViewModels;
using AlsaNix.Droid.Utility;

namespace AlsaNix.Droid.Fragments.Dialog
{
    [MvxDialogFragmentPresentation(Cancelable = true)]
    [Register(nameof(StaffLoginPopupFragment))]
    public class StaffLoginPopupFragment : BaseLoadingDialogView<StaffLoginPopupViewModel>
    {
        public StaffLoginPopupFragment() => ContentLayout = Resource.Layout.dialog_stafflogin;

        protected StaffLoginPopupFragment(System.IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        protected override void BindView(View view)
        {
            LoginBinder.BindLoginView(this, view);
        }
    }
}
