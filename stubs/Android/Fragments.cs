// Stand-in for the Android host (there is no Android here): AndroidX fragments and AppCompat. A fragment
// manager runs transactions (add, replace, remove, back stack) on the main thread and moves fragments
// through their lifecycle with their host; a dialog fragment shows its dialog while started.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace AndroidX.Fragment.App
{
	public class FragmentActivity : Activity
	{
		private FragmentManager _fragmentManager;

		public FragmentManager SupportFragmentManager => _fragmentManager ??= new FragmentManager(this, null);

		/// <summary>
		/// Back pops the fragment back stack first.
		/// </summary>
		public override void OnBackPressed()
		{
			if (SupportFragmentManager.BackStackEntryCount > 0)
				SupportFragmentManager.PopBackStackImmediate();
			else
				base.OnBackPressed();
		}

		internal override void DispatchFragments(int state) => SupportFragmentManager.DispatchState(state);
	}

	public class Fragment : Java.Lang.Object
	{
		internal const int Created = 1;
		internal const int ViewCreated = 2;
		internal const int Started = 3;
		internal const int Resumed = 4;
		private FragmentManager _childFragmentManager;

		public Fragment()
		{
		}

		protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public FragmentActivity Activity { get; internal set; }
		public Context Context => Activity;
		/// <summary>
		/// When the fragment is not attached, this stub falls back to the application's resources,
		/// unlike AndroidX, which throws IllegalStateException because the fragment has no context.
		/// </summary>
		public Resources Resources => (Activity ?? Android.App.Application.Context).Resources;
		public FragmentManager FragmentManager { get; internal set; }
		public FragmentManager ChildFragmentManager => _childFragmentManager ??= new FragmentManager(Activity, this);
		public View View { get; internal set; }
		public string Tag { get; internal set; }
		public int Id { get; internal set; }
		public LayoutInflater LayoutInflater => LayoutInflater.From(Activity);

		internal int State { get; set; }
		internal FragmentManager ChildFragmentManagerOrNull => _childFragmentManager;

		public FragmentActivity RequireActivity() => Activity ?? throw new InvalidOperationException($"Fragment {this} not attached to an activity.");

		public Context RequireContext() => RequireActivity();

		public virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

		public virtual void OnViewCreated(View view, Bundle savedInstanceState)
		{
		}

		public virtual void OnStart()
		{
		}

		public virtual void OnResume()
		{
		}

		public virtual void OnStop()
		{
		}

		public virtual void OnDestroyView()
		{
		}

		public virtual void OnDestroy()
		{
		}
	}

	/// <summary>
	/// Its dialog comes from OnCreateDialog before OnCreateView; a view from OnCreateView becomes the
	/// dialog's content. The dialog shows while the fragment is started; cancel and dismiss come back
	/// here, and dismissing removes the fragment.
	/// </summary>
	public class DialogFragment : Fragment, IDialogInterfaceOnCancelListener, IDialogInterfaceOnDismissListener
	{
		private bool _dismissed;

		public DialogFragment()
		{
		}

		protected DialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public Dialog Dialog { get; internal set; }
		public bool Cancelable { get; set; } = true;

		public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(RequireContext());

		public virtual void OnCancel(IDialogInterface dialog)
		{
		}

		public virtual void OnDismiss(IDialogInterface dialog)
		{
			if (!_dismissed)
				Dismiss();
		}

		public virtual void Show(FragmentManager manager, string tag)
		{
			_dismissed = false;
			manager.BeginTransaction().Add(this, tag).Commit();
		}

		public virtual void Dismiss()
		{
			if (_dismissed)
				return;
			_dismissed = true;
			Dialog?.Dismiss();
			FragmentManager?.BeginTransaction().Remove(this).Commit();
		}

		internal void DropDialog()
		{
			_dismissed = true;
			Dialog?.Dismiss();
			Dialog = null;
		}
	}

	public class FragmentTransaction : Java.Lang.Object
	{
		private readonly FragmentManager _manager;

		internal FragmentTransaction(FragmentManager manager) => _manager = manager;

		internal List<Op> Ops { get; } = new List<Op>();
		internal bool OnBackStack { get; private set; }
		internal string Name { get; private set; }

		public FragmentTransaction Add(Fragment fragment, string tag) => With(new Op(OpKind.Add, fragment, 0, tag));

		public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) => With(new Op(OpKind.Replace, fragment, containerViewId, tag));

		public FragmentTransaction Remove(Fragment fragment) => With(new Op(OpKind.Remove, fragment, 0, null));

		public FragmentTransaction AddToBackStack(string name)
		{
			OnBackStack = true;
			Name = name;
			return this;
		}

		/// <summary>
		/// Nothing is animated.
		/// </summary>
		public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) => this;

		/// <summary>
		/// Runs on the main thread once the current work is done, as on Android.
		/// </summary>
		public int Commit()
		{
			_manager.Enqueue(this);
			// This stub always returns -1, even after AddToBackStack. AndroidX returns the back
			// stack entry's identifier when the transaction was added to the back stack, and a
			// negative number only otherwise.
			return -1;
		}

		private FragmentTransaction With(Op op)
		{
			Ops.Add(op);
			return this;
		}

		internal enum OpKind
		{
			Add,
			Replace,
			Remove
		}

		internal sealed class Op
		{
			public Op(OpKind kind, Fragment fragment, int containerId, string tag)
			{
				Kind = kind;
				Fragment = fragment;
				ContainerId = containerId;
				Tag = tag;
			}

			public OpKind Kind { get; }
			public Fragment Fragment { get; }
			public int ContainerId { get; }
			public string Tag { get; }
			public List<Fragment> Replaced { get; } = new List<Fragment>();
		}
	}

	/// <summary>
	/// Keeps the added fragments and the back stack of an activity (or of a fragment, for its children)
	/// and moves each fragment to its host's state: added ones all the way, ones removed on the back
	/// stack to Created (their view goes, they stay), others out.
	/// </summary>
	public class FragmentManager : Java.Lang.Object
	{
		public const int PopBackStackInclusive = 1;
		private readonly FragmentActivity _activity;
		private readonly List<Fragment> _added = new List<Fragment>();
		private readonly List<Fragment> _active = new List<Fragment>();
		private readonly List<FragmentTransaction> _backStack = new List<FragmentTransaction>();
		private readonly List<Action> _pending = new List<Action>();
		private int _state;
		private bool _executing;

		internal FragmentManager(FragmentActivity activity, Fragment parent)
		{
			_activity = activity;
			Parent = parent;
			_state = parent?.State ?? 0;
		}

		public IList<Fragment> Fragments => _added.ToList();

		public int BackStackEntryCount => _backStack.Count;

		public event EventHandler BackStackChanged;

		internal Fragment Parent { get; }

		private FragmentActivity Host => Parent?.Activity ?? _activity;

		public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

		public void PopBackStack() => Enqueue(() => PopBackStackImmediate());

		public bool PopBackStackImmediate() => PopBackStackImmediate(null, 0);

		/// <summary>
		/// Pops down to the entry with the name (and it too, with PopBackStackInclusive); without a name,
		/// the top entry, or all with PopBackStackInclusive.
		/// </summary>
		public bool PopBackStackImmediate(string name, int flags)
		{
			ExecutePendingTransactions();
			var inclusive = (flags & PopBackStackInclusive) != 0;
			var named = name == null ? 0 : _backStack.FindLastIndex(t => t.Name == name);
			var index = name == null && !inclusive ? _backStack.Count - 1 : named + (inclusive ? 0 : 1);
			if (named < 0 || index < 0 || index >= _backStack.Count)
				return false;
			while (_backStack.Count > index)
				Pop(_backStack[_backStack.Count - 1]);
			BackStackChanged?.Invoke(this, EventArgs.Empty);
			return true;
		}

		public bool ExecutePendingTransactions()
		{
			// A nested call returns false in this stub. AndroidX throws IllegalStateException when
			// transactions are already being executed.
			if (_executing)
				return false;
			var any = false;
			try
			{
				_executing = true;
				while (_pending.Count > 0)
				{
					var next = _pending[0];
					_pending.RemoveAt(0);
					next();
					any = true;
				}
			}
			finally
			{
				_executing = false;
			}
			return any;
		}

		internal void Enqueue(FragmentTransaction transaction) => Enqueue(() => Execute(transaction));

		internal void Execute(FragmentTransaction transaction)
		{
			foreach (var op in transaction.Ops)
			{
				if (op.Kind == FragmentTransaction.OpKind.Remove)
				{
					RemoveFragment(op.Fragment, transaction.OnBackStack);
					continue;
				}
				if (op.Kind == FragmentTransaction.OpKind.Replace)
				{
					op.Replaced.AddRange(_added.Where(f => f.Id == op.ContainerId && f != op.Fragment));
					foreach (var replaced in op.Replaced)
						RemoveFragment(replaced, transaction.OnBackStack);
				}
				op.Fragment.Id = op.ContainerId;
				op.Fragment.Tag = op.Tag ?? op.Fragment.Tag;
				AddFragment(op.Fragment);
			}
			if (!transaction.OnBackStack)
				return;
			_backStack.Add(transaction);
			BackStackChanged?.Invoke(this, EventArgs.Empty);
		}

		internal void DispatchState(int state)
		{
			_state = state;
			foreach (var fragment in _active.ToList())
				Move(fragment, _added.Contains(fragment) ? state : Math.Min(Fragment.Created, state));
			if (state > 0)
				return;
			_active.Clear();
			_added.Clear();
			_backStack.Clear();
		}

		private void Enqueue(Action action)
		{
			_pending.Add(action);
			Looper.MainLooper.Post(() => ExecutePendingTransactions());
		}

		private void Pop(FragmentTransaction transaction)
		{
			_backStack.Remove(transaction);
			foreach (var op in Enumerable.Reverse(transaction.Ops))
			{
				if (op.Kind == FragmentTransaction.OpKind.Remove)
				{
					AddFragment(op.Fragment);
					continue;
				}
				RemoveFragment(op.Fragment, false);
				foreach (var replaced in op.Replaced)
					AddFragment(replaced);
			}
		}

		private void AddFragment(Fragment fragment)
		{
			if (_added.Contains(fragment))
				return;
			_added.Add(fragment);
			if (!_active.Contains(fragment))
				_active.Add(fragment);
			fragment.FragmentManager = this;
			fragment.Activity = Host;
			Move(fragment, _state);
		}

		private void RemoveFragment(Fragment fragment, bool keep)
		{
			_added.Remove(fragment);
			Move(fragment, keep ? Math.Min(Fragment.Created, _state) : 0);
			if (keep)
				return;
			_active.Remove(fragment);
			fragment.FragmentManager = null;
		}

		private void Move(Fragment fragment, int target)
		{
			target = Math.Min(target, _state);
			while (fragment.State < target)
			{
				switch (fragment.State)
				{
					case 0:
						fragment.OnCreate(null);
						break;
					case Fragment.Created:
						CreateView(fragment);
						break;
					case Fragment.ViewCreated:
						fragment.OnStart();
						(fragment as DialogFragment)?.Dialog?.Show();
						break;
					default:
						fragment.OnResume();
						break;
				}
				fragment.State++;
				fragment.ChildFragmentManagerOrNull?.DispatchState(fragment.State);
			}
			while (fragment.State > target)
			{
				fragment.ChildFragmentManagerOrNull?.DispatchState(fragment.State - 1);
				// Stepping down from Resumed calls nothing in this stub, whereas AndroidX calls
				// OnPause first. Stepping down from Started calls OnStop but leaves a
				// DialogFragment's dialog shown, where AndroidX hides it in onStop.
				switch (fragment.State)
				{
					case Fragment.Started:
						fragment.OnStop();
						break;
					case Fragment.ViewCreated:
						fragment.OnDestroyView();
						(fragment.View?.Parent as ViewGroup)?.RemoveView(fragment.View);
						fragment.View = null;
						(fragment as DialogFragment)?.DropDialog();
						break;
					case Fragment.Created:
						fragment.OnDestroy();
						break;
				}
				fragment.State--;
			}
		}

		private void CreateView(Fragment fragment)
		{
			var dialogFragment = fragment as DialogFragment;
			if (dialogFragment != null)
				dialogFragment.Dialog = dialogFragment.OnCreateDialog(null);
			var container = dialogFragment != null || fragment.Id == 0 ? null
				: (Parent?.View ?? Host.Window.DecorView).FindViewById(fragment.Id) as ViewGroup
				?? throw new InvalidOperationException($"No view found for id 0x{fragment.Id:x} ({fragment.Resources.GetResourceEntryName(fragment.Id)}) for fragment {fragment.GetType().Name}");
			var view = fragment.OnCreateView(fragment.LayoutInflater, container, null);
			fragment.View = view;
			if (view != null)
			{
				if (dialogFragment?.Dialog != null)
					dialogFragment.Dialog.SetContentView(view);
				else
					container?.AddView(view);
				fragment.OnViewCreated(view, null);
			}
			if (dialogFragment?.Dialog == null)
				return;
			dialogFragment.Dialog.SetCancelable(dialogFragment.Cancelable);
			dialogFragment.Dialog.SetOnCancelListener(dialogFragment);
			dialogFragment.Dialog.SetOnDismissListener(dialogFragment);
		}
	}
}

namespace AndroidX.AppCompat.App
{
	using AndroidX.Fragment.App;

	public class AppCompatActivity : FragmentActivity
	{
	}

	public abstract class AppCompatDelegate : Java.Lang.Object
	{
		public static bool CompatVectorFromResourcesEnabled { get; set; }
	}

	/// <summary>
	/// A dialog with a title, a message or a custom view, a list of items and up to three buttons.
	/// </summary>
	public class AlertDialog : Dialog
	{
		private string[] _items = new string[0];
		private EventHandler<DialogClickEventArgs> _itemsHandler;

		protected internal AlertDialog(Context context) : base(context)
		{
		}

		public string Message { get; private set; }

		public IReadOnlyList<string> Items => _items;

		public void SetMessage(string message) => Message = message;

		public void SetView(View view) => SetContentView(view);

		/// <summary>
		/// A tap on an item of the list: the items handler runs, then the dialog is dismissed.
		/// </summary>
		public void ClickItem(int which)
		{
			_itemsHandler?.Invoke(this, new DialogClickEventArgs(which));
			Dismiss();
		}

		public class Builder : Java.Lang.Object
		{
			private readonly AlertDialog _dialog;

			public Builder(Context context) => _dialog = new AlertDialog(context);

			public Builder SetTitle(string title) => With(d => d.SetTitle(title));

			public Builder SetMessage(string message) => With(d => d.SetMessage(message));

			public Builder SetView(View view) => With(d => d.SetView(view));

			public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) => With(d =>
			{
				d._items = items ?? new string[0];
				d._itemsHandler = handler;
			});

			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => With(d => d.SetButton((int)DialogButtonType.Positive, text, handler));

			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => With(d => d.SetButton((int)DialogButtonType.Negative, text, handler));

			public Builder SetOnCancelListener(IDialogInterfaceOnCancelListener listener) => With(d => d.SetOnCancelListener(listener));

			/// <summary>
			/// This stub returns the same dialog every time, with each setter already applied to
			/// it. AndroidX's Builder.create builds a new AlertDialog on each call.
			/// </summary>
			public AlertDialog Create() => _dialog;

			private Builder With(Action<AlertDialog> set)
			{
				set(_dialog);
				return this;
			}
		}
	}
}
