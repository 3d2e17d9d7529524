/*
 * Shows a questionnaire as a recycler view whose item layouts come from
 * QuestionnaireTemplateSelector. Swipes on the list call the view model's next and back handlers.
 * When the view model raises OnScrollToIndex, the list smoothly scrolls to the requested question.
 */
using Android.OS;
using Android.Views;
using Android.Widget;

using AndroidX.AppCompat.App;

using MvvmCross.Base;
using MvvmCross.Binding;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Droid.Support.V7.RecyclerView.ItemTemplates;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;

using AlsaNix.Droid.Controls;
using AlsaNix.Droid.Controls.RecyclerView;
using AlsaNix.Droid.Utility;
using AlsaNix.Core.ViewModels.Questionnare;

namespace AlsaNix.Droid.Fragments
{
	[MvxFragmentPresentation(
		AddToBackStack = true,
		FragmentContentId = Resource.Id.content_frame,
		EnterAnimation = Resource.Animation.fastfade_in,
		ExitAnimation = Resource.Animation.fastfade_out,
		PopEnterAnimation = Resource.Animation.fastfade_in,
		PopExitAnimation = Resource.Animation.fastfade_out)]
	public class QuestionnaireFragment : BaseFragment<QuestionnaireViewModel>
	{
		private MvxRecyclerView _recyclerView;
		private IMvxInteraction<QuestionnaireViewModel.ScrollToIndexEventArgs> _scrollInteraction;

		private SwipeListener SwipeGestureListener;

		/// <summary>
		/// MvvmCross sets this property to null when bindings are cleared. The setter then only
		/// unsubscribes, because it skips subscribing on null.
		/// </summary>
		[MvxSetToNullAfterBinding]
		public IMvxInteraction<QuestionnaireViewModel.ScrollToIndexEventArgs> ScrollInteraction
		{
			get { return _scrollInteraction; }
			set
			{
				if (_scrollInteraction != null)
				{
					_scrollInteraction.Requested -= OnScroll;
				}
				_scrollInteraction = value;
				if (_scrollInteraction != null)
				{
					_scrollInteraction.Requested += OnScroll;
				}
			}
		}

		public QuestionnaireFragment()
		{
			ContentLayout = Resource.Layout.fragment_questionnaire;
			ShowToolbarTitle = true;
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			AppCompatDelegate.CompatVectorFromResourcesEnabled = true;

			base.OnViewCreated(view, savedInstanceState);

			_recyclerView = view.FindViewById<MvxRecyclerView>(Resource.Id.listView);
			_recyclerView.ItemTemplateSelector = new QuestionnaireTemplateSelector();

			var bindingset = this.CreateBindingSet<QuestionnaireFragment, QuestionnaireViewModel>();
			bindingset.Bind(_recyclerView).For(r => r.ItemsSource).To(vm => vm.QuestionnaireView.Collection).OneTime();
			bindingset.Bind(this).For(r => r.ScrollInteraction).To(vm => vm.OnScrollToIndex).OneTime();
			bindingset.Apply();

			// This reads ViewModel, so it runs after base.OnViewCreated. It replaces any touch
			// listener that was set on the list earlier.
			SwipeGestureListener = new SwipeListener(_recyclerView.Context, ViewModel.OnNextPressed, ViewModel.OnBackPressed);
			_recyclerView.SetOnTouchListener(SwipeGestureListener);
			
			// GetDimension returns pixels as a float, and the cast truncates it, so 1.5 px becomes
			// a 1 px divider.
			float decorationHeight = Resources.GetDimension(Resource.Dimension.itemdecoration_divider_height);
			_recyclerView.AddItemDecoration(new VerticalRecyclerViewDivider((int)decorationHeight));
		}

		private void OnScroll(object sender, MvxValueEventArgs<QuestionnaireViewModel.ScrollToIndexEventArgs> e)
		{
			// QuestionIndex is used directly as an adapter position.
			_recyclerView.SmoothScrollToPosition(e.Value.QuestionIndex);
		}
	}
}
