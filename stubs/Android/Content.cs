// Stand-in for the Android host (there is no Android here): Android.Content (context, intents, dialog
// interfaces), the package manager (from the app's AndroidManifest.xml), resources read from the app's
// resource files, and the few Android.Graphics types the app touches. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views.InputMethods;

namespace Android.Content
{
	public abstract class Context : Java.Lang.Object
	{
		public const string InputMethodService = "input_method";

		private static readonly InputMethodManager InputMethods = new InputMethodManager();

		protected Context()
		{
		}

		protected Context(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public virtual Context ApplicationContext => Android.App.Application.Context;

		public virtual Resources Resources => Resources.Shared;

		public virtual PackageManager PackageManager { get; } = new PackageManager();

		public virtual string PackageName => AppManifest.Root.Attribute("package")?.Value;

		public virtual ContentResolver ContentResolver { get; } = new ContentResolver();

		/// <summary>
		/// Only "input_method" gives a service here, one InputMethodManager shared by every
		/// context; any other name gives null, while Android also serves names such as window or
		/// layout_inflater.
		/// </summary>
		public virtual Java.Lang.Object GetSystemService(string name) => name switch
		{
			InputMethodService => InputMethods,
			_ => null
		};

		public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs) => new TypedArray(Resources, set, attrs);

		public virtual void StartActivity(Intent intent) => Android.App.ActivityHost.StartActivity(intent);
	}

	public class ContentResolver : Java.Lang.Object
	{
	}

	[Flags]
	public enum ActivityFlags
	{
		ClearTask = 0x8000,
		NewTask = 0x10000000,
		NoHistory = 0x40000000
	}

	public class Intent : Java.Lang.Object
	{
		public Intent(Context packageContext, Type type) => ComponentType = type;

		/// <summary>
		/// The activity class the intent starts (on Android: its component).
		/// </summary>
		public Type ComponentType { get; private set; }

		public ActivityFlags Flags { get; set; }

		public Bundle Extras { get; private set; }

		public Intent AddFlags(ActivityFlags flags)
		{
			Flags |= flags;
			return this;
		}

		public Intent PutExtra(string name, int value) => With(b => b.PutInt(name, value));

		public int GetIntExtra(string name, int defaultValue) => Extras?.GetInt(name, defaultValue) ?? defaultValue;

		private Intent With(Action<Bundle> put)
		{
			put(Extras ??= new Bundle());
			return this;
		}
	}

	public interface IDialogInterface
	{
		void Cancel();
		void Dismiss();
	}

	public interface IDialogInterfaceOnCancelListener
	{
		void OnCancel(IDialogInterface dialog);
	}

	public interface IDialogInterfaceOnDismissListener
	{
		void OnDismiss(IDialogInterface dialog);
	}

	public enum DialogButtonType
	{
		Positive = -1,
		Negative = -2,
		Neutral = -3
	}

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which) => Which = which;

		public int Which { get; }
	}
}

namespace Android.Content.PM
{
	[Flags]
	public enum PackageInfoFlags
	{
		Activities = 1
	}

	public enum ScreenOrientation
	{
		Sensor = 4
	}

	[Flags]
	public enum ConfigChanges
	{
		KeyboardHidden = 0x20,
		Orientation = 0x80,
		ScreenSize = 0x400
	}

	public class PackageInfo : Java.Lang.Object
	{
		public string PackageName { get; set; }
		public string VersionName { get; set; }
		public int VersionCode { get; set; }
	}

	/// <summary>
	/// Knows the one installed package: the app, as its AndroidManifest.xml describes it.
	/// </summary>
	public class PackageManager : Java.Lang.Object
	{
		/// <summary>
		/// The flags are ignored, so PackageInfoFlags.Activities fills in no activity list as it
		/// would on Android; only the package named by the manifest's package attribute is known,
		/// and any other name throws NameNotFoundException.
		/// </summary>
		public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
		{
			var root = AppManifest.Root;
			if (root.Attribute("package")?.Value != packageName)
				throw new NameNotFoundException(packageName);
			XNamespace android = XmlAttributeSet.AndroidNamespace;
			return new PackageInfo
			{
				PackageName = packageName,
				VersionName = root.Attribute(android + "versionName")?.Value,
				VersionCode = int.TryParse(root.Attribute(android + "versionCode")?.Value, out var code) ? code : 0
			};
		}

		public class NameNotFoundException : Exception
		{
			public NameNotFoundException(string name) : base(name)
			{
			}
		}
	}

	/// <summary>
	/// The app's manifest: Properties/AndroidManifest.xml beside the resources folder.
	/// </summary>
	internal static class AppManifest
	{
		private static (string Path, XElement Root) _cache;

		internal static XElement Root
		{
			get
			{
				var path = System.IO.Path.GetFullPath(System.IO.Path.Combine(Resources.ResourcesPath, "..", "Properties", "AndroidManifest.xml"));
				if (_cache.Path != path)
					_cache = (path, File.Exists(path) ? XDocument.Load(path).Root : throw new Resources.NotFoundException("No manifest at " + path));
				return _cache.Root;
			}
		}
	}
}

namespace Android.Content.Res
{
	/// <summary>
	/// The app's resources, read from its resource folder (<see cref="ResourcesPath"/>: layout/, menu/,
	/// values/ ...); ids and names map both ways through the generated Resource class
	/// (<see cref="ResourceClass"/>, found by itself in the loaded assemblies when not set).
	/// </summary>
	public class Resources : Java.Lang.Object
	{
		private const float Density = 1;
		private static readonly object Gate = new object();
		private static readonly Dictionary<string, string> TypeNames = new Dictionary<string, string>
		{
			["Animation"] = "anim", ["Animator"] = "animator", ["Array"] = "array", ["Attribute"] = "attr",
			["Boolean"] = "bool", ["Color"] = "color", ["Dimension"] = "dimen", ["Drawable"] = "drawable",
			["Font"] = "font", ["Id"] = "id", ["Integer"] = "integer", ["Interpolator"] = "interpolator",
			["Layout"] = "layout", ["Menu"] = "menu", ["Mipmap"] = "mipmap", ["Plurals"] = "plurals",
			["Raw"] = "raw", ["String"] = "string", ["Style"] = "style", ["Xml"] = "xml"
		};
		private static string _resourcesPath;
		private static Type _resourceClass;
		private static Resources _shared;
		private static int _searchedAssemblies;
		private readonly string _path;
		private readonly Type _class;
		private readonly Dictionary<int, (string Type, string Name)> _names = new Dictionary<int, (string, string)>();
		private readonly Dictionary<(string Type, string Name), int> _ids = new Dictionary<(string, string), int>();
		private readonly Dictionary<(string Type, string Name), string> _values = new Dictionary<(string, string), string>();
		private readonly Dictionary<string, XDocument> _files = new Dictionary<string, XDocument>();
		private int _nextId = 0x7f7f0000;

		private Resources(string path, Type resourceClass)
		{
			_path = path;
			_class = resourceClass;
			foreach (var nested in resourceClass?.GetNestedTypes() ?? Type.EmptyTypes)
			{
				if (!TypeNames.TryGetValue(nested.Name, out var type))
					continue;
				foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.IsLiteral && f.FieldType == typeof(int)))
					Register(type, field.Name, (int)field.GetRawConstantValue());
			}
			var values = System.IO.Path.Combine(path, "values");
			foreach (var file in Directory.Exists(values) ? Directory.GetFiles(values, "*.xml") : Array.Empty<string>())
				foreach (var element in XDocument.Load(file).Root.Elements())
					_values[(element.Attribute("type")?.Value ?? element.Name.LocalName, element.Attribute("name")?.Value)] = element.Value.Trim();
		}

		/// <summary>
		/// The app's Resources folder; by default the one copied beside the binaries.
		/// </summary>
		public static string ResourcesPath
		{
			get => _resourcesPath ?? System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
			set
			{
				lock (Gate)
				{
					_resourcesPath = value;
					_shared = null;
				}
			}
		}

		/// <summary>
		/// The generated Resource class of the app (e.g. AlsaNix.Droid.Resource).
		/// </summary>
		public static Type ResourceClass
		{
			get => _resourceClass ?? FindResourceClass();
			set
			{
				lock (Gate)
				{
					_resourceClass = value;
					_shared = null;
				}
			}
		}

		internal static Resources Shared
		{
			get
			{
				lock (Gate)
				{
					if (_shared == null || _shared._path != ResourcesPath || (_shared._class == null && ResourceClass != null))
						_shared = new Resources(ResourcesPath, ResourceClass);
					return _shared;
				}
			}
		}

		/// <summary>
		/// defPackage is ignored, unlike Android, where it picks the package the name is looked up
		/// in; a name without a type falls back to defType, and an unknown one gives 0 as on
		/// Android.
		/// </summary>
		public int GetIdentifier(string name, string defType, string defPackage)
		{
			var (type, entry) = ParseName(name, defType);
			lock (_ids)
				return _ids.TryGetValue((type, entry), out var id) ? id : 0;
		}

		public string GetResourceEntryName(int resid) => NameOf(resid).Name;

		public string GetResourceTypeName(int resid) => NameOf(resid).Type;

		public float GetDimension(int id) => ParseDimension(Value("dimen", id));

		public int GetDimensionPixelSize(int id)
		{
			var size = GetDimension(id);
			return size == 0 ? 0 : Math.Max(1, (int)Math.Round(size));
		}

		public Color GetColor(int id)
		{
			var (type, name) = NameOf(id);
			return _values.ContainsKey(("color", name)) ? Color.ParseColor(Value("color", id)) : new Color(GetColorStateList(id).DefaultColor);
		}

		/// <summary>
		/// A color value, or a selector file (in color/ or drawable/) whose stateless item is its default.
		/// </summary>
		public ColorStateList GetColorStateList(int id)
		{
			var (type, name) = NameOf(id);
			if (type == "color" && _values.ContainsKey(("color", name)))
				return new ColorStateList(GetColor(id));
			var items = GetXml(id).Root.Elements("item").ToList();
			var item = items.FirstOrDefault(i => !i.Attributes().Any(a => a.Name.LocalName.StartsWith("state_"))) ?? items.LastOrDefault();
			XNamespace android = XmlAttributeSet.AndroidNamespace;
			return new ColorStateList(ResolveColor(item?.Attribute(android + "color")?.Value ?? "#000000"));
		}

		/// <summary>
		/// A bitmap file or a color gives an IntrinsicHeight of -1, and an XML file gives only the
		/// android:height of its root or of a shape's size element; on Android a bitmap reports its
		/// own pixel height.
		/// </summary>
		public Drawable GetDrawable(int id)
		{
			var (type, name) = NameOf(id);
			if (type == "color" || !GetFilePath(id).EndsWith(".xml"))
				return new Drawable(-1);
			var root = GetXml(id).Root;
			var size = root.Name.LocalName == "shape" ? root.Element("size") : root;
			XNamespace android = XmlAttributeSet.AndroidNamespace;
			return new Drawable(size?.Attribute(android + "height") is XAttribute a ? (int)ParseDimension(ResolveText(a.Value)) : -1);
		}

		/// <summary>
		/// The file of a layout, menu, drawable, anim ... resource.
		/// </summary>
		public string GetFilePath(int id)
		{
			var (type, name) = NameOf(id);
			var folders = Directory.Exists(_path) ? Directory.GetDirectories(_path).Where(d => System.IO.Path.GetFileName(d).Split('-')[0] == type).OrderBy(d => d.Length) : Enumerable.Empty<string>();
			return folders.SelectMany(Directory.GetFiles).FirstOrDefault(f => System.IO.Path.GetFileName(f).Split('.')[0] == name)
				?? folders.SelectMany(Directory.GetFiles).FirstOrDefault(f => string.Equals(System.IO.Path.GetFileName(f).Split('.')[0], name, StringComparison.OrdinalIgnoreCase))
				?? throw new NotFoundException($"No file for {type}/{name} under {_path}");
		}

		public XDocument GetXml(int id)
		{
			var path = GetFilePath(id);
			lock (_files)
			{
				if (!_files.TryGetValue(path, out var document))
					_files[path] = document = XDocument.Load(path, LoadOptions.SetLineInfo);
				return document;
			}
		}

		/// <summary>
		/// The id that a reference such as "@+id/toolbar", "@layout/item" or "@drawable/ic_search" names;
		/// 0 for other text. An id the Resource class lacks gets a new one, so names still map both ways.
		/// </summary>
		public int ResolveReference(string value)
		{
			if (string.IsNullOrEmpty(value) || value[0] != '@' || value.StartsWith("@android:"))
				return 0;
			var key = ParseName(value, null);
			lock (_ids)
			{
				if (!_ids.TryGetValue(key, out var id))
					Register(key.Type, key.Name, id = _nextId++);
				return id;
			}
		}

		/// <summary>
		/// The text of an attribute value: a "@string/..." reference is looked up, other text is kept.
		/// </summary>
		public string ResolveText(string value) =>
			value != null && value.StartsWith("@") && !value.StartsWith("@android:") ? LookUp(ParseName(value, null)) : value;

		/// <summary>
		/// dp, dip and sp are multiplied by Density, which is 1, so "16dp" gives 16; Android scales
		/// dp by the screen density and sp also by the font scale, and converts pt, in and mm,
		/// which here keep their bare number.
		/// </summary>
		internal static float ParseDimension(string value)
		{
			var number = new string(value.TakeWhile(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());
			return float.Parse(number, CultureInfo.InvariantCulture) * (value.EndsWith("dp") || value.EndsWith("dip") || value.EndsWith("sp") ? Density : 1);
		}

		private int ResolveColor(string value) => value.StartsWith("@") ? GetColor(ResolveReference(value)) : Color.ParseColor(value);

		private string Value(string type, int id) => LookUp((type, NameOf(id).Name));

		private string LookUp((string Type, string Name) key)
		{
			if (!_values.TryGetValue(key, out var value))
				throw new NotFoundException($"No value for {key.Type}/{key.Name} in {_path}/values");
			return value.StartsWith("@") ? LookUp(ParseName(value, null)) : value;
		}

		private (string Type, string Name) NameOf(int id)
		{
			lock (_ids)
				return _names.TryGetValue(id, out var name) ? name : throw new NotFoundException($"Resource ID #0x{id:x}");
		}

		private void Register(string type, string name, int id)
		{
			_names[id] = (type, name);
			_ids[(type, name)] = id;
		}

		private static (string Type, string Name) ParseName(string name, string defType)
		{
			name = name.TrimStart('@', '+', '?');
			name = name.Substring(name.IndexOf(':') + 1);
			var slash = name.IndexOf('/');
			return slash < 0 ? (defType, name) : (name.Substring(0, slash), name.Substring(slash + 1));
		}

		/// <summary>
		/// A top-level class named Resource with a nested Layout class, preferably in the app's assembly;
		/// looked for again only when more assemblies are loaded.
		/// </summary>
		private static Type FindResourceClass()
		{
			var assemblies = AppDomain.CurrentDomain.GetAssemblies();
			if (assemblies.Length == _searchedAssemblies)
				return null;
			_searchedAssemblies = assemblies.Length;
			var app = Android.App.ActivityHost.ApplicationAssembly;
			return _resourceClass = assemblies
				.Where(a => !a.IsDynamic && !a.GetName().Name.StartsWith("System") && !a.GetName().Name.StartsWith("Microsoft"))
				.OrderBy(a => a == app ? 0 : 1)
				.SelectMany(a =>
				{
					try
					{
						return a.GetTypes();
					}
					catch (ReflectionTypeLoadException e)
					{
						return e.Types.Where(t => t != null).ToArray();
					}
				})
				.FirstOrDefault(t => t.Name == "Resource" && t.DeclaringType == null && t.GetNestedType("Layout") != null);
		}

		public class NotFoundException : Exception
		{
			public NotFoundException(string message) : base(message)
			{
			}
		}
	}

	public class TypedArray : Java.Lang.Object
	{
		private readonly Resources _resources;
		private readonly string[] _values;

		/// <summary>
		/// The values in <paramref name="set"/> of the attributes <paramref name="attrs"/>: the app's
		/// own attributes (any namespace but android's) or the framework's (android:).
		/// </summary>
		internal TypedArray(Resources resources, IAttributeSet set, int[] attrs)
		{
			_resources = resources;
			_values = attrs.Select(attr =>
			{
				var name = resources.GetResourceEntryName(attr);
				var framework = (attr >> 24) == 0x01;
				for (var i = 0; i < (set?.AttributeCount ?? 0); i++)
					if (set.GetAttributeName(i) == name && (set.GetAttributeNamespace(i) == XmlAttributeSet.AndroidNamespace) == framework)
						return set.GetAttributeValue(i);
				return null;
			}).ToArray();
		}

		public int GetResourceId(int index, int defValue)
		{
			var id = _resources.ResolveReference(_values[index]);
			return id == 0 ? defValue : id;
		}

		public Drawable GetDrawable(int index)
		{
			var id = _resources.ResolveReference(_values[index]);
			return id == 0 ? null : _resources.GetDrawable(id);
		}

		public Color GetColor(int index, int defValue)
		{
			var value = _values[index];
			if (value == null)
				return new Color(defValue);
			return value.StartsWith("@") ? _resources.GetColor(_resources.ResolveReference(value)) : Color.ParseColor(value);
		}

		public void Recycle()
		{
		}
	}

	/// <summary>
	/// Holds only the default color; Android picks among the colors by the view's state.
	/// </summary>
	public class ColorStateList : Java.Lang.Object
	{
		public ColorStateList(int defaultColor) => DefaultColor = defaultColor;

		public int DefaultColor { get; }
	}
}

namespace Android.Graphics
{
	public struct Color
	{
		private readonly int _argb;

		public Color(int argb) => _argb = argb;

		/// <summary>
		/// "#RGB", "#ARGB", "#RRGGBB" or "#AARRGGBB".
		/// </summary>
		public static Color ParseColor(string colorString)
		{
			var hex = colorString.TrimStart('#');
			if (hex.Length <= 4)
				hex = string.Concat(hex.Select(c => new string(c, 2)));
			var value = uint.Parse(hex, NumberStyles.HexNumber);
			return new Color((int)(hex.Length == 6 ? value | 0xFF000000 : value));
		}

		public static implicit operator int(Color color) => color._argb;

		public override string ToString() => $"#{(uint)_argb:X8}";
	}

	public class Rect : Java.Lang.Object
	{
		public int Bottom { get; set; }
	}

	public class Canvas : Java.Lang.Object
	{
	}
}

namespace Android.Graphics.Drawables
{
	/// <summary>
	/// A drawable resource: its height as the file gives it (-1 when none). Bounds and tint are not kept,
	/// as nothing is drawn.
	/// </summary>
	public class Drawable : Java.Lang.Object
	{
		public Drawable(int intrinsicHeight) => IntrinsicHeight = intrinsicHeight;

		public int IntrinsicHeight { get; }

		public virtual Drawable Mutate() => this;

		public void SetBounds(int left, int top, int right, int bottom)
		{
		}

		public virtual void SetTint(int tintColor)
		{
		}

		public virtual void Draw(Canvas canvas)
		{
		}
	}
}
