// Stand-in for MvvmCross's Android side (not available from any registry here): binding inflation
// (layouts whose views carry local:MvxBind="Target Source[, Converter=Name][, ConverterParameter=Value];
// ..." with Converter(path, parameter) and Combiner(path, ...) calls from the registries), BindClick,
// and MvxRadioGroup (radio buttons made from an item template, one per item, with SelectedItem).
// Written from this repo's callers and layouts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using global::Android.Content;
using global::Android.Util;
using global::Android.Views;
using global::Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Bindings;
using MvvmCross.Binding.Bindings.SourceSteps;
using MvvmCross.Binding.Combiners;
using MvvmCross.Converters;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace MvvmCross.Platforms.Android.Binding
{
	public static class MvxAndroidBindingExtensions
	{
		/// <summary>
		/// Names the Click target in For(v => v.BindClick()).
		/// </summary>
		public static string BindClick(this View view)
			=> "Click";
	}
}

namespace MvvmCross.Platforms.Android.Binding.BindingContext
{
	public static class MvxAndroidBindingContextOwnerExtensions
	{
		/// <summary>
		/// Inflates the layout with the owner's context and binds its MvxBind attributes to the
		/// owner's DataContext.
		/// </summary>
		public static View BindingInflate(this IMvxBindingContextOwner owner, int resourceId, ViewGroup viewGroup)
		{
			var context = owner as Context ?? (owner as Fragment)?.Activity ?? global::Android.App.Application.Context;
			return MvxBindingInflater.Inflate(context, owner.BindingContext, resourceId, viewGroup);
		}
	}

	internal static class MvxBindingInflater
	{
		public static View Inflate(Context context, IMvxBindingContext bindingContext, int resourceId, ViewGroup viewGroup)
		{
			var inflater = LayoutInflater.From(context);
			inflater.ViewInflated = (view, attrs) =>
			{
				var description = attrs.GetAttributeValue(XmlAttributeSet.AppNamespace, "MvxBind");
				if (description != null)
					foreach (var binding in Parse(view, description))
						bindingContext.RegisterBinding(binding);
			};
			return inflater.Inflate(resourceId, viewGroup, false);
		}

		private static IEnumerable<IMvxUpdateableBinding> Parse(View view, string description)
		{
			foreach (var part in Split(description, ';').Where(p => !string.IsNullOrWhiteSpace(p)))
			{
				var text = part.Trim();
				var space = text.IndexOfAny(new[] { ' ', '\t' });
				var target = space < 0 ? text : text.Substring(0, space);
				var clauses = Split(space < 0 ? "" : text.Substring(space + 1), ',');
				var source = Expression(clauses[0]);
				var options = clauses.Skip(1).Select(c => c.Split(new[] { '=' }, 2)).ToDictionary(c => c[0].Trim(), c => c.Length > 1 ? c[1].Trim() : "");
				if (options.Keys.Any(k => k != "Converter" && k != "ConverterParameter"))
					throw new FormatException($"Unknown option in MvxBind \"{description}\"");
				if (options.TryGetValue("Converter", out var converter))
					source = new MvxConverterSourceStep(Converter(converter) ?? throw new KeyNotFoundException("No value converter named " + converter), source,
						options.TryGetValue("ConverterParameter", out var parameter) ? new MvxLiteralSourceStep(parameter.Trim('\'', '"')) : null);
				yield return new MvxBinding(view, target, source, MvxBindingMode.Default);
			}
		}

		/// <summary>
		/// 'text' is a literal, Name(a, b) a converter (value, parameter) or a combiner, anything else
		/// a path.
		/// </summary>
		private static MvxSourceStep Expression(string text)
		{
			text = text.Trim();
			if (text.Length > 1 && (text[0] == '\'' || text[0] == '"'))
				return new MvxLiteralSourceStep(text.Substring(1, text.Length - 2));
			var open = text.IndexOf('(');
			if (open < 0)
				return new MvxPathSourceStep(text);
			var name = text.Substring(0, open).Trim();
			var arguments = Split(text.Substring(open + 1, text.LastIndexOf(')') - open - 1), ',').Select(Expression).ToList();
			var converter = Converter(name);
			if (converter != null)
				return new MvxConverterSourceStep(converter, arguments[0], arguments.ElementAtOrDefault(1));
			return new MvxCombinerSourceStep(Mvx.IoCProvider.Resolve<IMvxValueCombinerRegistry>().Find(name)
			                                 ?? throw new KeyNotFoundException("No value converter or combiner named " + name), arguments);
		}

		private static IMvxValueConverter Converter(string name)
			=> Mvx.IoCProvider.Resolve<IMvxValueConverterRegistry>().Find(name);

		/// <summary>
		/// Splits at the separators outside parentheses and quotes.
		/// </summary>
		private static List<string> Split(string text, char separator)
		{
			var parts = new List<string>();
			int depth = 0, start = 0;
			char quote = '\0';
			for (var i = 0; i < text.Length; i++)
			{
				var c = text[i];
				if (quote != '\0')
					quote = c == quote ? '\0' : quote;
				else if (c == '\'' || c == '"')
					quote = c;
				else if (c == '(')
					depth++;
				else if (c == ')')
					depth--;
				else if (c == separator && depth == 0)
				{
					parts.Add(text.Substring(start, i - start));
					start = i + 1;
				}
			}
			parts.Add(text.Substring(start));
			return parts;
		}
	}
}

namespace MvvmCross.Platforms.Android.Binding.Views
{
	using MvvmCross.Platforms.Android.Binding.BindingContext;

	/// <summary>
	/// One radio button per item of ItemsSource, made from the MvxItemTemplate layout and bound to its
	/// item; SelectedItem is the item of the checked button (null when none is).
	/// </summary>
	public class MvxRadioGroup : RadioGroup
	{
		private readonly Dictionary<View, MvxBindingContext> _rows = new Dictionary<View, MvxBindingContext>();
		private IEnumerable _itemsSource;
		private object _selectedItem;

		public MvxRadioGroup(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
			ItemTemplateId = attrs?.GetAttributeResourceValue(XmlAttributeSet.AppNamespace, "MvxItemTemplate", 0) ?? 0;
			CheckedChange += (sender, e) =>
			{
				_selectedItem = _rows.FirstOrDefault(row => row.Key.Id == e.CheckedId).Value?.DataContext;
				SelectedItemChanged?.Invoke(this, EventArgs.Empty);
			};
		}

		public int ItemTemplateId { get; set; }

		public event EventHandler SelectedItemChanged;

		public IEnumerable ItemsSource
		{
			get => _itemsSource;
			set
			{
				_itemsSource = value;
				foreach (var row in _rows)
					row.Value.ClearAllBindings();
				_rows.Clear();
				RemoveAllViews();
				foreach (var item in value ?? new object[0])
				{
					var bindingContext = new MvxBindingContext { DataContext = item };
					var view = MvxBindingInflater.Inflate(Context, bindingContext, ItemTemplateId, this);
					view.Id = GenerateViewId();
					_rows[view] = bindingContext;
					AddView(view);
				}
				SelectedItem = _selectedItem;
			}
		}

		public object SelectedItem
		{
			get => _selectedItem;
			set
			{
				_selectedItem = value;
				var row = _rows.Keys.FirstOrDefault(view => Equals(_rows[view].DataContext, value));
				if (row == null)
					ClearCheck();
				else
					Check(row.Id);
			}
		}
	}
}
