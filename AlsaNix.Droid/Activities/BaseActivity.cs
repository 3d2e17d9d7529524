/*
 * Base for the app's MvvmCross activities. A subclass names its layout, and OnCreate inflates it
 * and wires an optional toolbar. Toolbar menu clicks reach OnToolbarMenuItemClick, where
 * subclasses can handle them before falling back to fragments that implement IToolbarClickHandler.
 */
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.Widget;
using Prinonor.Common.MvvmCross.ViewModels;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Droid.Support.V7.AppCompat;

namespace AlsaNix.Droid.Activities
{
    public abstract class BaseActivity<TViewModel> : MvxAppCompatActivity<TViewModel>
        where TViewModel : CommonViewModel
    {
        protected abstract int ContentLayout { get; }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // This must come before SetupToolbar, because FindViewById can only find the toolbar
            // once the layout is inflated.
            SetContentView(ContentLayout);

            SetupToolbar();
        }

        private void SetupToolbar()
        {
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            // Layouts without a view carrying the toolbar id skip this setup.
            if (toolbar != null)
            {
                // Assigns the title from the view-model
                toolbar.Title = ViewModel?.Title ?? string.Empty;

                // Setup click
                toolbar.SetOnMenuItemClickListener(new OnMenuItemClickListener<TViewModel>(OnToolbarMenuItemClick));
            }
        }

        public void EnsureMvx()
        {
            MvxAndroidSetupSingleton.EnsureSingletonAvailable(this).EnsureInitialized();
        }

        /// <summary>
        /// The listener calls this virtual method, so subclass overrides run first; with no
        /// handling fragment the result is false.
        /// </summary>
        public virtual bool OnToolbarMenuItemClick(IMenuItem item)
        {
            // Dispatch the click to the fragments, stopping at the first one that handles it
            foreach (AndroidX.Fragment.App.Fragment fragment in SupportFragmentManager.Fragments)
            {
                if (fragment is IToolbarClickHandler clickHandler && clickHandler.OnClick(item))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
