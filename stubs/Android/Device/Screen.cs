// Stands in for an Android device (there is no Android here): its screen. Reads what the Android host
// stand-in has on screen (top activity, its fragments, its views, the top dialog) as plain text, one
// view a line, and finds a view again by the handle printed for it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.TextField;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace AlsaNix.Device
{
	/// <summary>
	/// One view as the screen lists it. The handle is its id's resource name, numbered (name:2) where
	/// the name occurs more than once on the screen, e.g. in the rows of a list.
	/// </summary>
	public sealed class ScreenEntry
	{
		public View View { get; set; }
		public int Depth { get; set; }
		public string Name { get; set; }
		public string Handle { get; set; }
		public int Row { get; set; } = -1;
	}

	/// <summary>
	/// Reads the screen. Call on the main thread.
	/// </summary>
	public static class Screen
	{
		/// <summary>
		/// The views of the top dialog, or of the top activity when no dialog is shown.
		/// </summary>
		public static List<ScreenEntry> Front() => ActivityHost.TopDialog is Dialog dialog ? Walk(dialog.Window.DecorView) : Walk(ActivityHost.TopActivity?.Window.DecorView);

		/// <summary>
		/// The view with the handle (id name, name:n, or "text") among the views in front.
		/// </summary>
		public static View Find(string handle)
		{
			var entries = Front();
			var entry = handle.StartsWith("\"")
				? entries.FirstOrDefault(e => e.View is TextView text && OneLine(text.Text) == handle.Trim('"') && text.IsShown)
				: entries.FirstOrDefault(e => e.Handle == handle) ?? entries.FirstOrDefault(e => e.Name == handle && e.View.IsShown);
			return entry?.View ?? throw new InvalidOperationException($"No view {handle} on the screen.");
		}

		public static string Print()
		{
			var text = new StringBuilder();
			var activity = ActivityHost.TopActivity;
			text.AppendLine($"activity: {activity?.GetType().Name ?? "(none)"} \"{activity?.Title}\"");
			if (activity is FragmentActivity host)
				text.AppendLine("fragments: " + string.Join(", ", Fragments(host.SupportFragmentManager).DefaultIfEmpty("-")));
			Append(text, Walk(activity?.Window.DecorView), "  ");
			if (!(ActivityHost.TopDialog is Dialog dialog))
				return text.ToString();
			text.AppendLine($"dialog: {dialog.GetType().Name} \"{dialog.Title}\"{(dialog.Cancelable ? "" : " not cancelable")}");
			if (dialog is AlertDialog alert)
			{
				if (!string.IsNullOrEmpty(alert.Message))
					text.AppendLine($"  message \"{alert.Message}\"");
				for (var i = 0; i < alert.Items.Count; i++)
					text.AppendLine($"  item {i} \"{alert.Items[i]}\"");
			}
			foreach (var (which, name) in new[] { (-1, "positive"), (-2, "negative"), (-3, "neutral") })
				if (dialog.GetButton(which) is Button button)
					text.AppendLine($"  button {name} \"{button.Text}\"");
			Append(text, Walk(dialog.Window.DecorView), "  ");
			return text.ToString();
		}

		private static IEnumerable<string> Fragments(FragmentManager manager) =>
			manager.Fragments.SelectMany(f => new[] { f.GetType().Name }.Concat(Fragments(f.ChildFragmentManager).Select(child => f.GetType().Name + "/" + child)));

		private static void Append(StringBuilder text, List<ScreenEntry> entries, string indent)
		{
			foreach (var entry in entries)
				text.Append(indent).Append(new string(' ', 2 * entry.Depth)).AppendLine(entry.Row >= 0 ? "row " + entry.Row : Describe(entry));
		}

		private static List<ScreenEntry> Walk(View root)
		{
			var entries = new List<ScreenEntry>();

			void Visit(View view, int depth)
			{
				var name = NameOf(view);
				var shown = view.Visibility == ViewStates.Visible;
				var listed = name != null || (shown && (view is RecyclerView || view is DatePicker || view is TimePicker || (view is TextView text && text.Text.Length > 0)));
				if (listed)
					entries.Add(new ScreenEntry { View = view, Depth = depth, Name = name });
				if (!shown || !(view is ViewGroup group))
					return;
				depth += listed ? 1 : 0;
				for (var i = 0; i < group.ChildCount; i++)
				{
					var child = group.GetChildAt(i);
					if (view is RecyclerView list)
						entries.Add(new ScreenEntry { View = child, Depth = depth, Row = list.GetChildViewHolder(child)?.AdapterPosition ?? i });
					Visit(child, view is RecyclerView ? depth + 1 : depth);
				}
			}

			if (root != null)
				Visit(root, 0);
			var named = entries.Where(e => e.Name != null && e.Row < 0).ToList();
			foreach (var group in named.GroupBy(e => e.Name))
			{
				var number = 0;
				foreach (var entry in group)
					entry.Handle = group.Count() > 1 ? $"{entry.Name}:{++number}" : entry.Name;
			}
			return entries;
		}

		private static string NameOf(View view)
		{
			if (view.Id == View.NoId)
				return null;
			try
			{
				return view.Context.Resources.GetResourceEntryName(view.Id);
			}
			catch (Exception)
			{
				return null;
			}
		}

		private static string Describe(ScreenEntry entry)
		{
			var view = entry.View;
			var parts = new List<string> { entry.Handle ?? "-", view.GetType().Name };
			switch (view)
			{
				case Toolbar toolbar:
					parts.Add($"title \"{toolbar.Title}\"");
					if (toolbar.NavigationIcon != null)
						parts.Add("up");
					var items = Enumerable.Range(0, toolbar.Menu.Size()).Select(toolbar.Menu.GetItem).Where(i => i.IsVisible).ToList();
					if (items.Count > 0)
						parts.Add("menu " + string.Join(", ", items.Select(i => $"{NameOf(i.ItemId)} \"{i.Title}\"")));
					break;
				case TextInputLayout layout:
					parts.Add($"hint \"{layout.Hint}\"");
					if (!string.IsNullOrEmpty(layout.Error))
						parts.Add($"error \"{layout.Error}\"");
					break;
				case TextView text:
					if (text is CompoundButton button)
						parts.Add(button.Checked ? "[x]" : "[ ]");
					parts.Add($"\"{OneLine(text.Text)}\"");
					if (!string.IsNullOrEmpty(text.Hint))
						parts.Add($"hint \"{text.Hint}\"");
					break;
				case ProgressBar progress:
					parts.Add(progress.Indeterminate ? "spinning" : $"{progress.Progress}/{progress.Max}");
					break;
				case RecyclerView list:
					parts.Add($"rows {list.GetAdapter()?.ItemCount ?? 0}");
					break;
				case DatePicker date:
					parts.Add(date.DateTime.ToString("yyyy-MM-dd"));
					break;
				case TimePicker time:
					parts.Add($"{time.Hour:00}:{time.Minute:00}");
					break;
			}
			if (!view.Enabled)
				parts.Add("disabled");
			if (view.Visibility != ViewStates.Visible)
				parts.Add(view.Visibility.ToString().ToLowerInvariant());
			return string.Join(" ", parts);
		}

		/// <summary>
		/// The text on one line: line breaks as " | ", tabs as spaces, runs of spaces as one.
		/// </summary>
		public static string OneLine(string text) => System.Text.RegularExpressions.Regex.Replace(text.Replace("\r", "").Replace("\n", " | "), "[ \t]+", " ");

		private static string NameOf(int id)
		{
			try
			{
				return Application.Context.Resources.GetResourceEntryName(id);
			}
			catch (Exception)
			{
				return id.ToString();
			}
		}
	}
}
