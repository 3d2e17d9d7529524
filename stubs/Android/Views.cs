// Stand-in for the Android host (there is no Android here): Android.Views. Views are property bags in a
// tree, with the events the app uses; nothing is measured or drawn. LayoutInflater builds view trees
// from the app's layout files, menus come from its menu files, and touch input is replayed as events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
	public enum ViewStates
	{
		Visible = 0,
		Invisible = 4,
		Gone = 8
	}

	public interface IViewParent
	{
		IViewParent Parent { get; }
	}

	public class View : Java.Lang.Object
	{
		public const int NoId = -1;
		private static int _lastGeneratedId;
		private IOnTouchListener _touchListener;

		public View(Context context) => Context = context;

		public View(Context context, IAttributeSet attrs) : this(context, attrs, 0)
		{
		}

		public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
		{
		}

		/// <summary>
		/// Takes the common attributes of a layout element (id, visibility, enabled) and keeps
		/// all of them in <see cref="Attributes"/>.
		/// </summary>
		public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context)
		{
			Attributes = attrs;
			if (attrs == null)
				return;
			var id = Res.ResolveReference(AndroidAttribute("id"));
			Id = id == 0 ? NoId : id;
			Visibility = AndroidAttribute("visibility") switch
			{
				"gone" => ViewStates.Gone,
				"invisible" => ViewStates.Invisible,
				_ => ViewStates.Visible
			};
			Enabled = attrs.GetAttributeBooleanValue(XmlAttributeSet.AndroidNamespace, "enabled", true);
		}

		protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public Context Context { get; }

		/// <summary>
		/// Every attribute of the layout element the view was inflated from; null for views made in code.
		/// </summary>
		public IAttributeSet Attributes { get; }

		public int Id { get; set; } = NoId;
		public virtual ViewStates Visibility { get; set; }
		public virtual bool Enabled { get; set; } = true;
		public IViewParent Parent { get; internal set; }
		public ViewGroup.LayoutParams LayoutParameters { get; set; }
		public float TranslationY { get; set; }
		public int Bottom { get; set; }
		public int Width { get; set; }
		public int PaddingLeft { get; set; }

		public View RootView => Parent is View parent ? parent.RootView : this;

		/// <summary>
		/// Visible, and so are all its parents.
		/// </summary>
		public bool IsShown => Visibility == ViewStates.Visible && (!(Parent is View parent) || parent.IsShown);

		public IBinder WindowToken => (RootView as Window.DecorFrame)?.Window.Token;

		public event EventHandler Click;
		public event EventHandler<LongClickEventArgs> LongClick;

		public static int GenerateViewId() => System.Threading.Interlocked.Increment(ref _lastGeneratedId);

		public bool RequestFocus()
		{
			if (!(RootView is Window.DecorFrame decor))
				return false;
			decor.Window.CurrentFocus = this;
			return true;
		}

		/// <summary>
		/// Calls the click handlers; true when there were any.
		/// </summary>
		public virtual bool PerformClick()
		{
			var click = Click;
			click?.Invoke(this, EventArgs.Empty);
			return click != null;
		}

		public virtual bool PerformLongClick()
		{
			var args = new LongClickEventArgs(true);
			LongClick?.Invoke(this, args);
			return LongClick != null && args.Handled;
		}

		public void SetOnTouchListener(IOnTouchListener listener) => _touchListener = listener;

		/// <summary>
		/// Delivers a touch event: to the touch listener first, then to the view.
		/// </summary>
		public virtual bool DispatchTouchEvent(MotionEvent e) => (Enabled && _touchListener != null && _touchListener.OnTouch(this, e)) || OnTouchEvent(e);

		public virtual bool OnTouchEvent(MotionEvent e) => false;

		public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

		public View FindViewById(int id) => id == NoId ? null : FindViewTraversal(id);

		internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

		protected Resources Res => Context?.Resources ?? Resources.Shared;

		protected string AndroidAttribute(string name) => Attributes?.GetAttributeValue(XmlAttributeSet.AndroidNamespace, name);

		public interface IOnTouchListener
		{
			bool OnTouch(View v, MotionEvent e);
		}

		public class LongClickEventArgs : EventArgs
		{
			public LongClickEventArgs(bool handled) => Handled = handled;

			public bool Handled { get; set; }
		}
	}

	public abstract class ViewGroup : View, IViewParent
	{
		private readonly List<View> _children = new List<View>();

		protected ViewGroup(Context context) : base(context)
		{
		}

		protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}

		protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
		{
		}

		public int ChildCount => _children.Count;

		public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

		public void AddView(View child) => AddView(child, -1);

		public virtual void AddView(View child, int index)
		{
			if (child.Parent != null)
				throw new InvalidOperationException("The specified child already has a parent.");
			child.Parent = this;
			_children.Insert(index < 0 || index > _children.Count ? _children.Count : index, child);
		}

		public virtual void RemoveView(View child)
		{
			if (RootView is Window.DecorFrame decor)
				for (var focus = decor.Window.CurrentFocus; focus != null; focus = focus.Parent as View)
					if (focus == child)
						decor.Window.CurrentFocus = null;
			if (_children.Remove(child))
				child.Parent = null;
		}

		public void RemoveAllViews()
		{
			foreach (var child in _children.ToList())
				RemoveView(child);
		}

		internal override View FindViewTraversal(int id) =>
			Id == id ? this : _children.Select(c => c.FindViewTraversal(id)).FirstOrDefault(v => v != null);

		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1;
			public const int WrapContent = -2;

			public LayoutParams(int width, int height)
			{
			}
		}

		public class MarginLayoutParams : LayoutParams
		{
			public MarginLayoutParams(int width, int height) : base(width, height)
			{
			}

			public int BottomMargin { get; set; }
		}
	}

	/// <summary>
	/// The window of an activity or a dialog: its decor view holds the content view, and it knows the
	/// focused view.
	/// </summary>
	public class Window : Java.Lang.Object
	{
		internal Window(Context context)
		{
			Context = context;
			DecorView = new DecorFrame(context, this);
		}

		public Context Context { get; }

		public View DecorView { get; }

		public View CurrentFocus { get; internal set; }

		internal IBinder Token { get; } = new Android.OS.Binder();

		internal ViewGroup Content => (ViewGroup)DecorView;

		internal sealed class DecorFrame : FrameLayout
		{
			public DecorFrame(Context context, Window window) : base(context) => Window = window;

			public Window Window { get; }
		}
	}

	public class InflateException : Exception
	{
		public InflateException(string message, Exception innerException = null) : base(message, innerException)
		{
		}
	}

	/// <summary>
	/// Builds a view tree from a layout file. An element names its view class as Android does: a plain
	/// name is looked up in Android.Widget, then Android.Views, then among [Register] names (e.g.
	/// &lt;TallevioEditText&gt;); a dotted name is a class's full name in any case, Java style or .NET
	/// style ("androidx.appcompat.widget.Toolbar", "com.google.android.material.textfield.TextInputLayout",
	/// "mvvmcross.droid.support.v7.recyclerview.MvxRecyclerView"). Views are made with their
	/// (Context, IAttributeSet) constructor. &lt;include layout="..."&gt; and &lt;merge&gt; work as on Android.
	/// </summary>
	public class LayoutInflater : Java.Lang.Object
	{
		private static readonly Dictionary<string, Type> ViewTypes = new Dictionary<string, Type>();
		private static int _indexedAssemblies;

		protected LayoutInflater(Context context) => Context = context;

		public static LayoutInflater From(Context context) => new LayoutInflater(context);

		public Context Context { get; }

		/// <summary>
		/// Called for each view made from the file, once its children are added.
		/// </summary>
		public Action<View, IAttributeSet> ViewInflated { get; set; }

		public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

		public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			var resources = Context?.Resources ?? Resources.Shared;
			var element = resources.GetXml(resource).Root;
			var file = $"{resources.GetResourceTypeName(resource)}/{resources.GetResourceEntryName(resource)}.xml";
			if (element.Name.LocalName == "merge")
			{
				if (root == null || !attachToRoot)
					throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
				AddChildren(element, root, file);
				return root;
			}
			var view = CreateViewTree(element, file);
			if (root == null || !attachToRoot)
				return view;
			root.AddView(view);
			return root;
		}

		public static Type ResolveViewType(string name)
		{
			lock (ViewTypes)
			{
				var key = name.ToLowerInvariant();
				if (key.StartsWith("com."))
					key = key.Substring(4);
				var candidates = key.Contains('.') ? new[] { key } : new[] { "android.widget." + key, "android.views." + key, key };
				for (var attempt = 0; attempt < 2; attempt++)
				{
					IndexViewTypes(attempt == 1);
					foreach (var candidate in candidates)
						if (ViewTypes.TryGetValue(candidate, out var type))
							return type;
				}
				return null;
			}
		}

		private View CreateViewTree(XElement element, string file)
		{
			var attrs = new XmlAttributeSet(element, file);
			var type = ResolveViewType(element.Name.LocalName) ?? throw new InflateException($"{attrs.PositionDescription}: Error inflating class {element.Name.LocalName}");
			View view;
			try
			{
				view = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) }) != null
					? (View)Activator.CreateInstance(type, Context, attrs)
					: (View)Activator.CreateInstance(type, Context);
			}
			catch (TargetInvocationException e)
			{
				throw new InflateException($"{attrs.PositionDescription}: Error inflating class {element.Name.LocalName}", e.InnerException);
			}
			if (element.HasElements)
				AddChildren(element, view as ViewGroup ?? throw new InflateException($"{attrs.PositionDescription}: only a ViewGroup can hold views"), file);
			ViewInflated?.Invoke(view, attrs);
			return view;
		}

		private void AddChildren(XElement element, ViewGroup parent, string file)
		{
			foreach (var child in element.Elements())
			{
				if (child.Name.LocalName == "include")
					Inflate((Context?.Resources ?? Resources.Shared).ResolveReference(child.Attribute("layout")?.Value), parent, true);
				else if (child.Name.LocalName != "requestFocus")
					parent.AddView(CreateViewTree(child, file));
			}
		}

		/// <summary>
		/// Indexes the views of the loaded assemblies that build on this one, by lower-case full name and
		/// [Register] name; the second time their references are loaded first.
		/// </summary>
		private static void IndexViewTypes(bool loadReferences)
		{
			var host = typeof(View).Assembly;
			bool BuildsOnHost(Assembly a) => a == host || a.GetReferencedAssemblies().Any(r => r.Name == host.GetName().Name);
			var assemblies = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && BuildsOnHost(a)).ToList();
			if (loadReferences)
			{
				var loaded = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
				foreach (var reference in assemblies.SelectMany(a => a.GetReferencedAssemblies()).Where(r => !loaded.Contains(r.Name)).ToList())
				{
					try
					{
						var assembly = Assembly.Load(reference);
						if (BuildsOnHost(assembly))
							assemblies.Add(assembly);
					}
					catch (Exception)
					{
						// not a view assembly
					}
				}
			}
			if (assemblies.Count == _indexedAssemblies)
				return;
			_indexedAssemblies = assemblies.Count;
			foreach (var type in assemblies.SelectMany(LoadableTypes).Where(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract))
			{
				ViewTypes[type.FullName.ToLowerInvariant()] = type;
				if (type.GetCustomAttribute<RegisterAttribute>()?.Name is string javaName)
					ViewTypes[javaName.Replace('/', '.').ToLowerInvariant()] = type;
			}
		}

		private static IEnumerable<Type> LoadableTypes(Assembly assembly)
		{
			try
			{
				return assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				return e.Types.Where(t => t != null);
			}
		}
	}

	public interface IMenuItem
	{
		int ItemId { get; }
		string Title { get; }
		bool IsVisible { get; }
		IMenuItem SetTitle(string title);
		IMenuItem SetVisible(bool visible);
	}

	public interface IMenu
	{
		IMenuItem FindItem(int id);
		IMenuItem GetItem(int index);
		int Size();
		void Clear();
	}

	public class MenuBuilder : Java.Lang.Object, IMenu
	{
		private readonly List<IMenuItem> _items = new List<IMenuItem>();

		public IMenuItem FindItem(int id) => _items.FirstOrDefault(i => i.ItemId == id);

		public IMenuItem GetItem(int index) => _items[index];

		public int Size() => _items.Count;

		public void Clear() => _items.Clear();

		internal void Add(IMenuItem item) => _items.Add(item);
	}

	public class MenuItemImpl : Java.Lang.Object, IMenuItem
	{
		public MenuItemImpl(int itemId, string title)
		{
			ItemId = itemId;
			Title = title;
		}

		public int ItemId { get; }
		public string Title { get; private set; }
		public bool IsVisible { get; private set; } = true;

		public IMenuItem SetTitle(string title)
		{
			Title = title;
			return this;
		}

		public IMenuItem SetVisible(bool visible)
		{
			IsVisible = visible;
			return this;
		}
	}

	public class MenuInflater : Java.Lang.Object
	{
		private readonly Context _context;

		public MenuInflater(Context context) => _context = context;

		/// <summary>
		/// Adds the &lt;item&gt;s of a menu file (id, title, visible) to the menu.
		/// </summary>
		public void Inflate(int menuRes, IMenu menu)
		{
			var resources = _context?.Resources ?? Resources.Shared;
			XNamespace android = XmlAttributeSet.AndroidNamespace;
			foreach (var element in resources.GetXml(menuRes).Root.Descendants("item"))
			{
				var item = new MenuItemImpl(resources.ResolveReference(element.Attribute(android + "id")?.Value), resources.ResolveText(element.Attribute(android + "title")?.Value));
				item.SetVisible(element.Attribute(android + "visible")?.Value != "false");
				((MenuBuilder)menu).Add(item);
			}
		}
	}

	public enum MotionEventActions
	{
		Down = 0,
		Up = 1,
		Move = 2,
		Cancel = 3
	}

	[Flags]
	public enum MetaKeyStates
	{
		None = 0
	}

	public sealed class MotionEvent : Java.Lang.Object
	{
		private readonly float _x;
		private readonly float _y;

		private MotionEvent(long eventTime, MotionEventActions action, float x, float y)
		{
			EventTime = eventTime;
			Action = action;
			_x = x;
			_y = y;
		}

		public long EventTime { get; }
		public MotionEventActions Action { get; }

		public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, MetaKeyStates metaState) =>
			new MotionEvent(eventTime, action, x, y);

		public static MotionEvent Obtain(MotionEvent other) => new MotionEvent(other.EventTime, other.Action, other._x, other._y);

		public float GetX() => _x;

		public float GetY() => _y;

		public void Recycle()
		{
		}
	}

	/// <summary>
	/// Turns a down and an up into a fling when the up comes faster than the minimum fling velocity
	/// (px/s, from the down to the up) and beyond the touch slop.
	/// </summary>
	public class GestureDetector : Java.Lang.Object
	{
		private const float TouchSlop = 8;
		private const float MinimumFlingVelocity = 50;
		private readonly IOnGestureListener _listener;
		private MotionEvent _down;

		public GestureDetector(Context context, IOnGestureListener listener) => _listener = listener;

		public bool OnTouchEvent(MotionEvent e)
		{
			if (e.Action == MotionEventActions.Down)
			{
				_down = MotionEvent.Obtain(e);
				return _listener.OnDown(e);
			}
			if (e.Action != MotionEventActions.Up || _down == null)
				return false;
			var down = _down;
			_down = null;
			var seconds = Math.Max(1, e.EventTime - down.EventTime) / 1000f;
			var velocityX = (e.GetX() - down.GetX()) / seconds;
			var velocityY = (e.GetY() - down.GetY()) / seconds;
			var moved = Math.Abs(e.GetX() - down.GetX()) > TouchSlop || Math.Abs(e.GetY() - down.GetY()) > TouchSlop;
			return moved && (Math.Abs(velocityX) > MinimumFlingVelocity || Math.Abs(velocityY) > MinimumFlingVelocity) && _listener.OnFling(down, e, velocityX, velocityY);
		}

		public interface IOnGestureListener
		{
			bool OnDown(MotionEvent e);
			bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
		}

		public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener
		{
			public virtual bool OnDown(MotionEvent e) => false;

			public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;
		}
	}
}

namespace Android.Views.InputMethods
{
	[Flags]
	public enum HideSoftInputFlags
	{
		NotAlways = 2
	}

	/// <summary>
	/// There is no soft keyboard; hiding it succeeds for any window.
	/// </summary>
	public class InputMethodManager : Java.Lang.Object
	{
		public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) => windowToken != null;
	}
}
