using Android.Content;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;

namespace AlsaNix.Droid.Presenter
{
	/// <summary>
	/// Starts the activities marked with <see cref="ClearStackAttribute"/> on a new, empty task.
	/// </summary>
	public class TallevioViewsContainer : MvxAndroidViewsContainer
	{
		public TallevioViewsContainer(Context applicationContext)
			: base(applicationContext)
		{
		}

		protected override void AdjustIntentForPresentation(Intent intent, MvxViewModelRequest request)
		{
			base.AdjustIntentForPresentation(intent, request);

			if (GetViewType(request.ViewModelType).IsDefined(typeof(ClearStackAttribute), true))
			{
				intent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
			}
		}
	}
}
