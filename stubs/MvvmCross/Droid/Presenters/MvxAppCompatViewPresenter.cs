// Stand-in for MvvmCross's Android side (not available from any registry here): the views container
// (view model type to view type, from each view's generic base; intents that carry the view model to the
// activity they start) and the presenter that shows and closes views by their presentation attribute:
// activities, fragments in a host activity's container (with the back stack), dialog fragments. Its work
// runs on the main thread. Written from this repo's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using global::Android.App;
using global::Android.Content;
using global::Android.OS;
using AndroidX.Fragment.App;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Presenters;
using MvvmCross.Presenters.Attributes;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Platforms.Android.Presenters.Attributes
{
	public class MvxActivityPresentationAttribute : MvxBasePresentationAttribute
	{
	}

	/// <summary>
	/// Shown in the container FragmentContentId of the activity of ActivityHostViewModelType (started
	/// first when it is not on top), or else of the top activity. The animations are taken and not run.
	/// </summary>
	public class MvxFragmentPresentationAttribute : MvxBasePresentationAttribute
	{
		public Type ActivityHostViewModelType { get; set; }
		public int FragmentContentId { get; set; }
		public bool AddToBackStack { get; set; }
		public int EnterAnimation { get; set; }
		public int ExitAnimation { get; set; }
		public int PopEnterAnimation { get; set; }
		public int PopExitAnimation { get; set; }
	}

	public class MvxDialogFragmentPresentationAttribute : MvxBasePresentationAttribute
	{
		public bool Cancelable { get; set; } = true;
	}
}

namespace MvvmCross.Platforms.Android.Presenters
{
	public interface IMvxAndroidViewPresenter : IMvxViewPresenter
	{
	}
}

namespace MvvmCross.Platforms.Android.Views
{
	public interface IMvxAndroidViewsContainer
	{
		void AddAll(IEnumerable<Assembly> viewAssemblies);

		Type GetViewType(Type viewModelType);

		Intent GetIntentFor(MvxViewModelRequest request);

		/// <summary>
		/// The view model that the intent carries, or a new one of the type.
		/// </summary>
		IMvxViewModel Load(Intent intent, Type viewModelType);
	}

	public class MvxAndroidViewsContainer : IMvxAndroidViewsContainer
	{
		private const string ViewModelKey = "MvxViewModelInstance";
		private readonly Dictionary<Type, Type> _viewTypes = new Dictionary<Type, Type>();
		private readonly Dictionary<int, IMvxViewModel> _pending = new Dictionary<int, IMvxViewModel>();
		private int _lastKey;

		public MvxAndroidViewsContainer(Context applicationContext)
			=> ApplicationContext = applicationContext;

		protected Context ApplicationContext { get; }

		public void AddAll(IEnumerable<Assembly> viewAssemblies)
		{
			foreach (var view in ViewsIn(viewAssemblies))
				_viewTypes[view.ViewModel] = view.View;
		}

		public Type GetViewType(Type viewModelType)
			=> _viewTypes.TryGetValue(viewModelType, out var viewType) ? viewType : throw new KeyNotFoundException("No view for " + viewModelType.Name);

		public Intent GetIntentFor(MvxViewModelRequest request)
		{
			var intent = new Intent(ApplicationContext, GetViewType(request.ViewModelType));
			if ((request as MvxViewModelInstanceRequest)?.ViewModelInstance is IMvxViewModel viewModel)
			{
				lock (_pending)
					_pending[++_lastKey] = viewModel;
				intent.PutExtra(ViewModelKey, _lastKey);
			}
			AdjustIntentForPresentation(intent, request);
			return intent;
		}

		public IMvxViewModel Load(Intent intent, Type viewModelType)
		{
			lock (_pending)
				if (_pending.Remove(intent?.GetIntExtra(ViewModelKey, 0) ?? 0, out var viewModel))
					return viewModel;
			return Mvx.IoCProvider.Resolve<IMvxViewModelLoader>().LoadViewModel(new MvxViewModelRequest(viewModelType), null);
		}

		protected virtual void AdjustIntentForPresentation(Intent intent, MvxViewModelRequest request)
		{
		}

		/// <summary>
		/// Each view class with its view model: the first type argument of its generic bases that is
		/// a view model.
		/// </summary>
		internal static IEnumerable<(Type ViewModel, Type View)> ViewsIn(IEnumerable<Assembly> assemblies)
			=> from type in assemblies.SelectMany(a => a.GetTypes())
			   where typeof(IMvxView).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters
			   let viewModel = BaseTypes(type).Where(t => t.IsGenericType).SelectMany(t => t.GetGenericArguments()).FirstOrDefault(typeof(IMvxViewModel).IsAssignableFrom)
			   where viewModel != null
			   select (viewModel, type);

		private static IEnumerable<Type> BaseTypes(Type type)
		{
			for (; type != null; type = type.BaseType)
				yield return type;
		}
	}
}

namespace MvvmCross.Droid.Support.V7.AppCompat
{
	public class MvxAppCompatViewPresenter : IMvxAndroidViewPresenter
	{
		private readonly Dictionary<Type, Type> _viewTypes;

		public MvxAppCompatViewPresenter(IEnumerable<Assembly> androidViewAssemblies)
			=> _viewTypes = MvxAndroidViewsContainer.ViewsIn(androidViewAssemblies).ToDictionary(v => v.ViewModel, v => v.View);

		public Task<bool> Show(MvxViewModelRequest request)
			=> OnMainThread(() =>
			{
				var viewType = _viewTypes.TryGetValue(request.ViewModelType, out var type) ? type : throw new KeyNotFoundException("No view for " + request.ViewModelType.Name);
				switch (viewType.GetCustomAttribute<MvxBasePresentationAttribute>(true))
				{
					case MvxFragmentPresentationAttribute fragment:
						ShowFragment(viewType, fragment, request);
						break;
					case MvxDialogFragmentPresentationAttribute dialog:
						var dialogFragment = (DialogFragment)Create(viewType, request);
						dialogFragment.Cancelable = dialog.Cancelable;
						dialogFragment.Show(((FragmentActivity)ActivityHost.TopActivity).SupportFragmentManager, viewType.Name);
						break;
					default:
						Application.Context.StartActivity(Mvx.IoCProvider.Resolve<IMvxAndroidViewsContainer>().GetIntentFor(request));
						break;
				}
				return true;
			});

		/// <summary>
		/// Finishes the activity, dismisses the dialog, or pops the fragment (with what lies above it
		/// on the back stack) that shows the view model.
		/// </summary>
		public Task<bool> Close(IMvxViewModel viewModel)
			=> OnMainThread(() =>
			{
				foreach (var activity in ActivityHost.Activities.Reverse())
				{
					if ((activity as IMvxView)?.ViewModel == viewModel)
					{
						activity.Finish();
						return true;
					}
					var fragments = (activity as FragmentActivity)?.SupportFragmentManager;
					var fragment = fragments?.Fragments.LastOrDefault(f => (f as IMvxView)?.ViewModel == viewModel);
					if (fragment is DialogFragment dialogFragment)
						dialogFragment.Dismiss();
					else if (fragment != null && !fragments.PopBackStackImmediate(fragment.Tag, FragmentManager.PopBackStackInclusive))
						fragments.BeginTransaction().Remove(fragment).Commit();
					if (fragment != null)
						return true;
				}
				return false;
			});

		private void ShowFragment(Type viewType, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request)
		{
			var host = attribute.ActivityHostViewModelType;
			if (host != null && (ActivityHost.TopActivity as IMvxView)?.ViewModel?.GetType() != host)
			{
				Show(new MvxViewModelRequest(host));
				Looper.MainLooper.Post(() => ShowFragment(viewType, attribute, request));
				return;
			}
			var transaction = ((FragmentActivity)ActivityHost.TopActivity).SupportFragmentManager.BeginTransaction()
				.SetCustomAnimations(attribute.EnterAnimation, attribute.ExitAnimation, attribute.PopEnterAnimation, attribute.PopExitAnimation)
				.Replace(attribute.FragmentContentId, (Fragment)Create(viewType, request), viewType.Name);
			if (attribute.AddToBackStack)
				transaction.AddToBackStack(viewType.Name);
			transaction.Commit();
		}

		private static object Create(Type viewType, MvxViewModelRequest request)
		{
			var view = (IMvxView)Activator.CreateInstance(viewType);
			view.ViewModel = (request as MvxViewModelInstanceRequest)?.ViewModelInstance
			                 ?? Mvx.IoCProvider.Resolve<IMvxViewModelLoader>().LoadViewModel(request, null);
			return view;
		}

		private static Task<bool> OnMainThread(Func<bool> action)
		{
			var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
			void Run()
			{
				try
				{
					done.SetResult(action());
				}
				catch (Exception e)
				{
					done.SetException(e);
				}
			}
			if (Looper.MainLooper.IsCurrentThread)
				Run();
			else
				Looper.MainLooper.Post(Run);
			return done.Task;
		}
	}
}
