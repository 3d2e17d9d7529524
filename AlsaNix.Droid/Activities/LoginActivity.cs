/*
 * Launcher activity showing the login layout for LoginViewModel, with toolbar setup and the view
 * model coming from BaseActivity. NoHistory keeps it off the back stack once the user leaves it,
 * and it carries the project's ClearStack attribute.
 */
using Android.App;
using Android.Content.PM;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using AlsaNix.Core.ViewModels;
using AlsaNix.Droid.Presenter;

using Resource = AlsaNix.Droid.Resource;

namespace AlsaNix.Droid.Activities
{
    [MvxActivityPresentation]
    [Activity(Label = "@string/app_name", Icon = "@mipmap/ic_launcher", Theme = "@style/AppTheme", Name = "alsanix.droid.activities.LoginActivity", ScreenOrientation = ScreenOrientation.Sensor, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize, NoHistory = true, MainLauncher = true, AlwaysRetainTaskState = true)]
    [ClearStack]
    public class LoginActivity : BaseActivity<LoginViewModel>
    {
        protected override int ContentLayout => Resource.Layout.LoginActivity;
    }
}
