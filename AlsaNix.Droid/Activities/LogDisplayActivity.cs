/*
 * Shows the log list of LogDisplayViewModel in a RecyclerView with dividers, under a toolbar with
 * a back arrow. OnCreate binds the list and title, inflates the menu and hooks navigation, and
 * OnDestroy unhooks it. The filter menu item runs the view model's filter command; other items
 * fall through to BaseActivity's fragment dispatch.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using AlsaNix.Core.ViewModels;

using Resource = AlsaNix.Droid.Resource;
using AlsaNix.Droid.Controls.RecyclerView;

namespace AlsaNix.Droid.Activities
{
    [MvxActivityPresentation]
    [Activity(Label = "@string/app_name", Icon = "@mipmap/ic_launcher", Theme = "@style/AppTheme", Name = "alsanix.droid.activities.LogDisplayActivity", ScreenOrientation = ScreenOrientation.Sensor, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize, AlwaysRetainTaskState = true)]
    public class LogDisplayActivity : BaseActivity<LogDisplayViewModel>
    {
        private Toolbar _toolbar;

        protected override int ContentLayout => Resource.Layout.LogDisplayActivity;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            var recyclerView = FindViewById<MvxRecyclerView>(Resource.Id.logRecyclerView);

            _toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);

            // Add a divider (decorator) to the RecyclerView
            recyclerView.AddItemDecoration(new RecyclerViewDivider(this, (int)global::Android.Widget.Orientation.Vertical));

            // Reverse layout places the first item at the bottom; if the layout manager isn't
            // linear, the order is left as it is.
            if (recyclerView.GetLayoutManager() is LinearLayoutManager linearLayout)
                linearLayout.ReverseLayout = true;

            var set = this.CreateBindingSet<LogDisplayActivity, LogDisplayViewModel>();
            // OneTime sets the items source once, so a later replacement of the Items property is
            // not picked up.
            set.Bind(recyclerView).For(l => l.ItemsSource).To(vm => vm.Items).OneTime();
            // This keeps the title in step with the view model, beyond the single assignment done
            // in the base class.
            set.Bind(_toolbar).For(l => l.Title).To(vm => vm.Title);
            set.Apply();

            _toolbar.SetNavigationIcon(Resource.Mipmap.ic_back);

            // Clicks on these menu items come back through the listener set in BaseActivity to the
            // override below.
            _toolbar.InflateMenu(Resource.Menu.log_display_actions);
            _toolbar.NavigationClick += Toolbar_NavigationClick;
        }

        protected override void OnDestroy()
        {
            if (_toolbar != null)
            {
                // This pairs with the subscription in OnCreate, so the toolbar keeps no handler
                // into a destroyed activity.
                _toolbar.NavigationClick -= Toolbar_NavigationClick;
            }

            base.OnDestroy();
        }

        private void Toolbar_NavigationClick(object sender, AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e)
        {
            Finish();
        }

        public override bool OnToolbarMenuItemClick(global::Android.Views.IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.action_filterLogDisplay:
                    // Execute the ViewModel command
                    ViewModel?.OpenFilterViewCommand.Execute();
                    // The click is reported as handled even when no view model is set.
                    return true;
            }

            return base.OnToolbarMenuItemClick(item);
        }
    }
}
