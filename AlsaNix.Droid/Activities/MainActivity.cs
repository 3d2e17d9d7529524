/*
 * Hosts fragments for MainViewModel and ties the toolbar to the fragment back stack. Each stack
 * change hides the keyboard and shows a back arrow only while entries remain, and tapping the
 * arrow pops one entry. Back at the root runs the logout command instead of closing the screen.
 * Toolbar menu clicks go straight to fragments through BaseActivity, and the handlers hooked in
 * OnCreate are unhooked in OnDestroy.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using AndroidX.AppCompat.Widget;
using Fragment = AndroidX.Fragment.App.Fragment;
using AndroidX.Fragment.App;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using AlsaNix.Core.ViewModels;

using Resource = AlsaNix.Droid.Resource;

namespace AlsaNix.Droid.Activities
{
    [MvxActivityPresentation]
    [Activity(Label = "@string/app_name", Icon = "@mipmap/ic_launcher", Theme = "@style/AppTheme", Name = "alsanix.droid.activities.MainActivity", ScreenOrientation = ScreenOrientation.Sensor, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize, AlwaysRetainTaskState = true)]
    public class MainActivity : BaseActivity<MainViewModel>
    {
        private Toolbar _toolbar;

        protected override int ContentLayout => Resource.Layout.MainActivity;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            _toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);

            // Until the first back-stack change, the navigation icon is whatever the layout
            // defines, because OnCreate sets none.
            _toolbar.NavigationClick += Toolbar_NavigationClick;
            SupportFragmentManager.BackStackChanged += SupportFragmentManager_BackStackChanged;
        }

        protected override void OnDestroy()
        {
            SupportFragmentManager.BackStackChanged -= SupportFragmentManager_BackStackChanged;

            if (_toolbar != null)
            {
                _toolbar.NavigationClick -= Toolbar_NavigationClick;
            }

            base.OnDestroy();
        }

        public override void OnBackPressed()
        {
            // With an empty back stack, log out instead of leaving the screen
            if (SupportFragmentManager.BackStackEntryCount > 0)
                base.OnBackPressed();
            else
                ViewModel?.LogoutCommand.Execute();
        }

        /// <summary>
        /// Runs after every push or pop, including pops started by Toolbar_NavigationClick.
        /// </summary>
        private void SupportFragmentManager_BackStackChanged(object sender, EventArgs e)
        {
            var inputManager = (InputMethodManager)GetSystemService(InputMethodService);
            // With nothing focused, the decor view's window token is used instead, so the keyboard
            // is still hidden.
            if (CurrentFocus != null)
            {
                inputManager.HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.NotAlways);
            }
            else
            {
                inputManager.HideSoftInputFromWindow(Window.DecorView.WindowToken, HideSoftInputFlags.NotAlways);
            }

            // Manage the top left icon
            if (SupportFragmentManager.BackStackEntryCount > 0)
                _toolbar.SetNavigationIcon(Resource.Mipmap.ic_back);
            else
                _toolbar.NavigationIcon = null;
        }

        /// <summary>
        /// Only reachable while the arrow is shown, that is, with at least one entry. The pop is
        /// processed asynchronously and then raises BackStackChanged, which updates the icon.
        /// </summary>
        private void Toolbar_NavigationClick(object sender, AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e)
        {
            SupportFragmentManager.PopBackStack();
        }
    }
}
