// Stand-in for MvvmCross's Android side (not available from any registry here): the activity, fragment
// and dialog fragment bases. Each has a binding context whose DataContext is its view model, and tells
// the view model of its lifecycle: created, appearing (started), appeared (resumed), disappeared
// (stopped), destroyed. Written from this repo's callers.
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Droid.Support.V4
{
	public interface IMvxFragmentView : IMvxView, IMvxBindingContextOwner
	{
	}

	public static class MvxFragmentExtensions
	{
		public static void EnsureBindingContextIsSet(this IMvxFragmentView fragment)
			=> fragment.BindingContext ??= new MvxBindingContext();
	}

	public class MvxFragment<TViewModel> : Fragment, IMvxFragmentView
		where TViewModel : class, IMvxViewModel
	{
		public IMvxBindingContext BindingContext { get; set; } = new MvxBindingContext();

		public object DataContext
		{
			get => BindingContext.DataContext;
			set => BindingContext.DataContext = value;
		}

		public TViewModel ViewModel
		{
			get => DataContext as TViewModel;
			set => DataContext = value;
		}

		IMvxViewModel IMvxView.ViewModel
		{
			get => ViewModel;
			set => ViewModel = (TViewModel)value;
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			ViewModel?.ViewCreated();
		}

		public override void OnStart()
		{
			base.OnStart();
			ViewModel?.ViewAppearing();
		}

		public override void OnResume()
		{
			base.OnResume();
			ViewModel?.ViewAppeared();
		}

		public override void OnStop()
		{
			ViewModel?.ViewDisappeared();
			base.OnStop();
		}

		/// <summary>
		/// The view's bindings go with it; a view made again (back from the back stack) binds anew.
		/// </summary>
		public override void OnDestroyView()
		{
			this.ClearAllBindings();
			base.OnDestroyView();
		}

		public override void OnDestroy()
		{
			ViewModel?.ViewDestroy();
			base.OnDestroy();
		}
	}

	/// <summary>
	/// The same as <see cref="MvxFragment{TViewModel}"/>, for a fragment that shows a dialog.
	/// </summary>
	public class MvxDialogFragment<TViewModel> : DialogFragment, IMvxFragmentView
		where TViewModel : class, IMvxViewModel
	{
		protected MvxDialogFragment()
		{
		}

		protected MvxDialogFragment(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}

		public IMvxBindingContext BindingContext { get; set; } = new MvxBindingContext();

		public object DataContext
		{
			get => BindingContext.DataContext;
			set => BindingContext.DataContext = value;
		}

		public TViewModel ViewModel
		{
			get => DataContext as TViewModel;
			set => DataContext = value;
		}

		IMvxViewModel IMvxView.ViewModel
		{
			get => ViewModel;
			set => ViewModel = (TViewModel)value;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			this.EnsureBindingContextIsSet();
			return base.OnCreateView(inflater, container, savedInstanceState);
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			ViewModel?.ViewCreated();
		}

		public override void OnStart()
		{
			base.OnStart();
			ViewModel?.ViewAppearing();
		}

		public override void OnResume()
		{
			base.OnResume();
			ViewModel?.ViewAppeared();
		}

		public override void OnStop()
		{
			ViewModel?.ViewDisappeared();
			base.OnStop();
		}

		public override void OnDestroyView()
		{
			this.ClearAllBindings();
			base.OnDestroyView();
		}

		public override void OnDestroy()
		{
			ViewModel?.ViewDestroy();
			base.OnDestroy();
		}
	}
}

namespace MvvmCross.Droid.Support.V7.AppCompat
{
	using MvvmCross.Droid.Support.V4;

	/// <summary>
	/// Its view model comes from the intent that started it (the one navigated to), or, for an
	/// activity the system starts (the launcher), is loaded for TViewModel.
	/// </summary>
	public class MvxAppCompatActivity<TViewModel> : AppCompatActivity, IMvxView, IMvxBindingContextOwner
		where TViewModel : class, IMvxViewModel
	{
		public IMvxBindingContext BindingContext { get; set; } = new MvxBindingContext();

		public object DataContext
		{
			get => BindingContext.DataContext;
			set => BindingContext.DataContext = value;
		}

		public TViewModel ViewModel
		{
			get => DataContext as TViewModel;
			set => DataContext = value;
		}

		IMvxViewModel IMvxView.ViewModel
		{
			get => ViewModel;
			set => ViewModel = (TViewModel)value;
		}

		public override void SetContentView(int layoutResID)
			=> SetContentView(this.BindingInflate(layoutResID, null));

		protected override void OnCreate(Bundle bundle)
		{
			MvxAndroidSetupSingleton.EnsureSingletonAvailable(ApplicationContext).EnsureInitialized();
			base.OnCreate(bundle);
			ViewModel ??= (TViewModel)Mvx.IoCProvider.Resolve<IMvxAndroidViewsContainer>().Load(Intent, typeof(TViewModel));
			ViewModel.ViewCreated();
		}

		protected override void OnStart()
		{
			base.OnStart();
			ViewModel?.ViewAppearing();
		}

		protected override void OnResume()
		{
			base.OnResume();
			ViewModel?.ViewAppeared();
		}

		protected override void OnStop()
		{
			ViewModel?.ViewDisappeared();
			base.OnStop();
		}

		protected override void OnDestroy()
		{
			ViewModel?.ViewDestroy(IsFinishing);
			this.ClearAllBindings();
			base.OnDestroy();
		}
	}

	/// <summary>
	/// Here a <see cref="MvxDialogFragment{TViewModel}"/>, which the AppCompat dialog fragment adds
	/// nothing to that the app uses.
	/// </summary>
	public class MvxAppCompatDialogFragment<TViewModel> : MvxDialogFragment<TViewModel>
		where TViewModel : class, IMvxViewModel
	{
	}
}
