using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Android.App;
using Android.Runtime;
using MvvmCross;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Platforms.Android.Core;
using Prinonor.Common.Debugging;
using Prinonor.Common.Debugging.Log;
using Prinonor.Common.Extensions;
using Prinonor.Common.MvvmCross.Droid;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Utils.SqlLogger;
using AlsaNix.Core;
using AlsaNix.Core.Services.Database;

namespace AlsaNix.Droid
{
	/// <summary>
	/// The app's entry point, made by the system before any activity: it sets MvvmCross up with
	/// <see cref="Setup"/> and <see cref="App"/> and writes the log to the system log and to the main
	/// database, which the log display reads.
	/// </summary>
	[Application]
	public class AlsaNixApplication : MvxAppCompatApplication<Setup, App>
	{
		/// <summary>
		/// Runs from the app's start, so each setup step logs its time since then.
		/// </summary>
		public static readonly Stopwatch Stopwatch = Stopwatch.StartNew();

		private static readonly ILogTarget SystemLogTarget = new AndroidLogTarget("ALSANIX-Mobile");

		private static readonly ILogTarget DatabaseLogTarget = new SqlLogTarget(MainConnection);

		public AlsaNixApplication(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}

		/// <summary>
		/// The system log gets the setup's entries too; the database target only once the setup has
		/// registered the database.
		/// </summary>
		public override void OnCreate()
		{
			base.OnCreate();
			AddLogTarget(SystemLogTarget);
			MvxAndroidSetupSingleton.EnsureSingletonAvailable(this).EnsureInitialized();
			AddLogTarget(DatabaseLogTarget);
			Stopwatch.TraceStopwatch("Application - OnCreate Total");
		}

		/// <summary>
		/// Removed first, so that a new start in the same process keeps one of each target.
		/// </summary>
		private static void AddLogTarget(ILogTarget target)
		{
			Logger.RemoveTarget(target);
			Logger.AddTarget(target);
		}

		private static async Task<SQLiteAsyncConnection> MainConnection()
			=> await Mvx.IoCProvider.Resolve<IDatabaseService>().MainConnection().AnyContext();
	}
}
