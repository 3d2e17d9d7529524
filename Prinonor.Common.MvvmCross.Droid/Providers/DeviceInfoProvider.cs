using Android.Content;
using Android.OS;
using Android.Provider;
using Prinonor.Common.Types.DeviceInfo;
using MvvmCross;
using MvvmCross.Platforms.Android;
using System;
using System.Text.RegularExpressions;

namespace Prinonor.Common.MvvmCross.Droid.Providers
{
    public class DeviceInfoProvider : BaseDeviceInfoProvider
    {
        /// <summary>
        /// The context is resolved from the IoC container on every access, so it is never cached
        /// here.
        /// </summary>
        private Context ApplicationContext => Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>().ApplicationContext;

        public override Version Version
        {
            get
            {
                var context = ApplicationContext;
                var package = context.PackageManager.GetPackageInfo(context.PackageName, Android.Content.PM.PackageInfoFlags.Activities);

                return ParseVersionName(package.VersionName, package.VersionCode);
            }
        }

        public override string UniqueDeviceId
        {
            get
            {
                // Each part starts empty so that a failed read adds nothing. If both reads fail,
                // the result is an empty string.
                var serial = "";
                try
                {
                    serial = Build.Serial;
                }
                catch (Exception)
                {
                    // ignored
                }
                var androidId = "";
                try
                {
                    androidId = Settings.Secure.GetString(ApplicationContext.ContentResolver, Settings.Secure.AndroidId);
                }
                catch (Exception)
                {
                    // ignored
                }

                return serial + androidId;
            }
        }

        /// <summary>
        /// Only the first two numbers of the version name are kept, and the build code becomes the
        /// third part. For example, "2.5.1" with build 42 gives 2.5.42. A name that does not start
        /// with two numbers joined by a dot gives 0.0.build.
        /// </summary>
        private Version ParseVersionName(string versionName, int build)
        {
            var versionFormat = Regex.Match(versionName, "^([0-9]+)\\.([0-9]+)");
            return versionFormat.Success
                ? new Version(int.Parse(versionFormat.Groups[1].Value), int.Parse(versionFormat.Groups[2].Value), build)
                : new Version(0, 0, build);
        }
    }
}
