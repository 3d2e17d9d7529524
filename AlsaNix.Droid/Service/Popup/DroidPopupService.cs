using System;
using System.Threading.Tasks;

using Android.App;

using MvvmCross;
using MvvmCross.Platforms.Android;

using Prinonor.Common.Extensions;

using AlsaNix.Core.Services.Popup;
using AlsaNix.Droid.Controls;

using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace AlsaNix.Droid.Service.Popup
{
	/// <summary>
	/// Shows the dialogs over the activity on top. A dialog that is cancelled (back, or a tap
	/// outside) ends its task as cancelled; only the alert turns that into <see cref="AlertResult.None"/>.
	/// </summary>
	public class DroidPopupService : IPopupService
	{
		public async Task<AlertResult> Alert(string title, string message, string yesButton, string noButton)
		{
			try
			{
				return await Show<AlertResult>((activity, result) => new AlertDialog.Builder(activity)
					.SetTitle(title)
					.SetMessage(message)
					.SetPositiveButton(yesButton, (sender, e) => result.TrySetResult(AlertResult.Yes))
					.SetNegativeButton(noButton, (sender, e) => result.TrySetResult(AlertResult.No))
					.Create()).AnyContext();
			}
			catch (TaskCanceledException)
			{
				return AlertResult.None;
			}
		}

		/// <summary>
		/// With disableFuture no day after today can be picked.
		/// </summary>
		public Task<DateTime> PickDate(DateTime? initialDate, bool disableFuture = false)
		{
			var date = initialDate ?? DateTime.Today;
			return Show<DateTime>((activity, result) =>
			{
				// The picker counts months from 0.
				var dialog = new DatePickerDialog(activity, (sender, e) => result.TrySetResult(e.Date), date.Year, date.Month - 1, date.Day);
				if (disableFuture)
				{
					dialog.DatePicker.MaxDate = DateTimeOffset.Now.ToUnixTimeMilliseconds();
				}
				return dialog;
			});
		}

		/// <summary>
		/// Picks the date, then the time; with disableFuture a time today stops at the current one.
		/// </summary>
		public async Task<DateTime> PickDateTime(DateTime? initialDate, bool disableFuture = false)
		{
			var date = await PickDate(initialDate, disableFuture).AnyContext();
			var time = initialDate ?? DateTime.Now;
			return await Show<DateTime>((activity, result) =>
			{
				var dialog = new RangeTimePickerDialog(activity, (sender, e) => result.TrySetResult(date.Date.AddHours(e.HourOfDay).AddMinutes(e.Minute)), time.Hour, time.Minute, true);
				var now = DateTime.Now;
				if (disableFuture && date.Date == now.Date)
				{
					dialog.SetMax(now.Hour, now.Minute);
				}
				return dialog;
			}).AnyContext();
		}

		private static Task<T> Show<T>(Func<Activity, TaskCompletionSource<T>, Dialog> createDialog)
		{
			var result = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
			var activity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
			activity.RunOnUiThread(() =>
			{
				var dialog = createDialog(activity, result);
				dialog.CancelEvent += (sender, e) => result.TrySetCanceled();
				dialog.Show();
			});
			return result.Task;
		}
	}
}
