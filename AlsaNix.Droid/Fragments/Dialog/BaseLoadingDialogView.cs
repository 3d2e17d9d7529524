/*
 * Base dialog fragment for MvvmCross view models that inflates a layout chosen by the subclass,
 * binds the dialog title, and then lets the subclass bind its own widgets. Subclasses set
 * ContentLayout in their constructor, before OnCreateView runs. The Title property reads from the
 * view model but writes straight to the dialog, so the title binding pushes the view model's title
 * onto the dialog window.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Droid.Support.V4;
using Prinonor.Common.Debugging;
using Prinonor.Common.MvvmCross;
using Prinonor.Common.MvvmCross.ViewModels;
using AlsaNix.Core.ViewModels.Base;

namespace AlsaNix.Droid.Fragments.Dialog
{
    public abstract class BaseLoadingDialogView<TViewModel> : MvxDialogFragment<TViewModel> where TViewModel : BaseViewModel
    {
        public string Title
        {
            get => ViewModel?.Title;
            set => Dialog.SetTitle(value);
        }

        public int ContentLayout { get; set; }

        protected BaseLoadingDialogView()
        {
        }

        protected BaseLoadingDialogView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                base.OnCreateView(inflater, container, savedInstanceState);

                // The base result is ignored, and the view actually returned comes from this
                // binding-aware inflate with no parent.
                var view = this.BindingInflate(ContentLayout, null);

                BindTitle();
                BindView(view);

                return view;
            }
            catch (Exception e)
            {
                Logger.Error("Could not create the dialog view! " + e);
            }

            // Any exception during inflate or binding is logged here and the dialog gets no
            // content view.
            return null;
        }

        protected abstract void BindView(View view);

        protected virtual void BindTitle()
        {
            var set = this.CreateBindingSet<BaseLoadingDialogView<TViewModel>, TViewModel>();

            set.Bind(this).For(v => v.Title).To(vm => vm.Title);

            set.Apply();
        }
    }
}
