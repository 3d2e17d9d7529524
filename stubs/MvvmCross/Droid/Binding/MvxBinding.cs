// Stand-in for MvvmCross's Android side (not available from any registry here): the binding engine. A
// binding joins a member of a view (or of any object) to a source on the binding context's DataContext:
// a property path (a.b.c, listening to INotifyPropertyChanged at each level; FieldBinding's INC<T>
// fields bind through their Value and are listened to through Changed), a value converter or combiner
// from the registries, or a literal. Targets are set on the main thread. Written from this repo's callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Android.OS;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.Bindings.SourceSteps;
using MvvmCross.Binding.Combiners;
using MvvmCross.Converters;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Plugin.FieldBinding;
using MvvmCross.UI;

namespace MvvmCross.Binding
{
	public enum MvxBindingMode
	{
		/// <summary>
		/// Two-way for the targets that users edit (EditText.Text, CompoundButton.Checked,
		/// SelectedItem), one-way for the others.
		/// </summary>
		Default,
		OneWay,
		OneTime
	}
}

namespace MvvmCross.Binding.Attributes
{
	/// <summary>
	/// The bound property is set to null when its bindings are cleared.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class MvxSetToNullAfterBindingAttribute : Attribute
	{
	}
}

namespace MvvmCross.Binding.Bindings
{
	public interface IMvxUpdateableBinding : IDisposable
	{
		object DataContext { set; }
	}

	internal sealed class MvxBinding : IMvxUpdateableBinding
	{
		private static readonly Dictionary<string, string> ChangeEvents = new Dictionary<string, string>
		{
			["Text"] = "TextChanged", ["Checked"] = "CheckedChange", ["SelectedItem"] = "SelectedItemChanged"
		};
		private readonly object _target;
		private readonly PropertyInfo _targetProperty;
		private readonly MvxSourceStep _source;
		private readonly EventInfo _targetEvent;
		private readonly Delegate _targetHandler;
		private ICommand _command;
		private bool _updatingTarget;
		private bool _disposed;

		/// <summary>
		/// The target "Click" runs the bound command on the view's Click event; any other name is a
		/// public property of the target.
		/// </summary>
		public MvxBinding(object target, string targetName, MvxSourceStep source, MvxBindingMode mode)
		{
			_target = target;
			_source = source;
			string eventName = null;
			if (targetName == "Click")
				eventName = targetName;
			else
			{
				_targetProperty = (PropertyInfo)Member(target.GetType(), targetName);
				if (mode == MvxBindingMode.Default && IsTwoWayByDefault(target, targetName))
					eventName = ChangeEvents[targetName];
			}
			if (eventName != null)
			{
				_targetEvent = target.GetType().GetEvent(eventName);
				var handler = GetType().GetMethod(eventName == "Click" ? nameof(OnClick) : nameof(OnTargetChanged), BindingFlags.Instance | BindingFlags.NonPublic);
				_targetHandler = Delegate.CreateDelegate(_targetEvent.EventHandlerType, this, handler);
				_targetEvent.AddEventHandler(target, _targetHandler);
			}
			if (mode != MvxBindingMode.OneTime)
				source.Changed += UpdateTarget;
		}

		public object DataContext
		{
			set
			{
				Guard(() => _source.SetDataContext(value));
				UpdateTarget();
			}
		}

		/// <summary>
		/// The target of a binding without For(): Checked for compound buttons, the command on Click
		/// for buttons, Text for other text views, ItemsSource for lists.
		/// </summary>
		public static string DefaultTargetName(object target) => target switch
		{
			CompoundButton _ => "Checked",
			Button _ => "Click",
			TextView _ => "Text",
			MvxRecyclerView _ => "ItemsSource",
			_ => throw new InvalidOperationException("No default binding target for " + target.GetType().Name)
		};

		public void Dispose()
		{
			_disposed = true;
			_source.Changed -= UpdateTarget;
			Guard(() => _source.SetDataContext(null));
			_targetEvent?.RemoveEventHandler(_target, _targetHandler);
			if (_targetProperty?.IsDefined(typeof(MvxSetToNullAfterBindingAttribute)) == true)
				_targetProperty.SetValue(_target, null);
		}

		/// <summary>
		/// The public property or field of the name, the most derived one where a class hides another.
		/// </summary>
		public static MemberInfo Member(Type type, string name)
		{
			const BindingFlags declared = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
			for (var declaring = type; declaring != null; declaring = declaring.BaseType)
				if (((MemberInfo)declaring.GetProperty(name, declared) ?? declaring.GetField(name, declared)) is MemberInfo member)
					return member;
			throw new MissingMemberException(type.Name, name);
		}

		private static bool IsTwoWayByDefault(object target, string name)
			=> name == "Text" ? target is EditText : name == "SelectedItem" || (name == "Checked" && target is CompoundButton);

		private void UpdateTarget()
		{
			if (!Looper.MainLooper.IsCurrentThread)
			{
				Looper.MainLooper.Post(UpdateTarget);
				return;
			}
			if (_disposed)
				return;
			Guard(() =>
			{
				var value = _source.GetValue();
				if (value == MvxSourceStep.Unset)
					return;
				if (_targetProperty == null)
				{
					_command = value as ICommand;
					return;
				}
				_updatingTarget = true;
				try
				{
					_targetProperty.SetValue(_target, Coerce(value, _targetProperty.PropertyType));
				}
				finally
				{
					_updatingTarget = false;
				}
			});
		}

		private void OnTargetChanged(object sender, EventArgs e)
		{
			if (!_updatingTarget)
				Guard(() => _source.SetValue(_targetProperty.GetValue(_target)));
		}

		private void OnClick(object sender, EventArgs e)
		{
			if (_command?.CanExecute(null) == true)
				_command.Execute(null);
		}

		/// <summary>
		/// A binding that fails is written to the log, as MvvmCross does, and the view goes on.
		/// </summary>
		private void Guard(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Android.Util.Log.Warn("MvxBind", $"Binding {_target.GetType().Name}.{_targetProperty?.Name ?? "Click"}: {e}");
			}
		}

		/// <summary>
		/// The value as the member's type: MvxVisibility or bool to ViewStates, anything to text, and
		/// plain conversions between numbers, enums and text.
		/// </summary>
		public static object Coerce(object value, Type type)
		{
			if (type == typeof(ViewStates) && value is MvxVisibility visibility)
				return visibility == MvxVisibility.Visible ? ViewStates.Visible : ViewStates.Gone;
			if (type == typeof(ViewStates) && value is bool visible)
				return visible ? ViewStates.Visible : ViewStates.Gone;
			if (value == null || type.IsInstanceOfType(value))
				return value == null && type.IsValueType ? Activator.CreateInstance(type) : value;
			if (type == typeof(string))
				return Convert.ToString(value, CultureInfo.CurrentCulture);
			var plain = Nullable.GetUnderlyingType(type) ?? type;
			if (value is string text && string.IsNullOrEmpty(text) && plain != type)
				return null;
			return plain.IsEnum ? Enum.Parse(plain, value.ToString()) : Convert.ChangeType(value, plain, CultureInfo.CurrentCulture);
		}
	}
}

namespace MvvmCross.Binding.Bindings.SourceSteps
{
	using MvvmCross.Binding.Bindings;

	/// <summary>
	/// One part of a binding's source; Changed is raised when its value may have changed.
	/// </summary>
	internal abstract class MvxSourceStep : IMvxSourceStep
	{
		/// <summary>
		/// No value (a combiner that gives none): the target is left as it is.
		/// </summary>
		public static readonly object Unset = new object();

		public event Action Changed;

		public abstract void SetDataContext(object dataContext);

		public abstract object GetValue();

		public virtual void SetValue(object value)
			=> throw new NotSupportedException(GetType().Name + " cannot be written back");

		protected void RaiseChanged()
			=> Changed?.Invoke();
	}

	internal sealed class MvxPathSourceStep : MvxSourceStep
	{
		private readonly string[] _names;
		private readonly List<Action> _unsubscribe = new List<Action>();
		private object _dataContext;

		/// <summary>
		/// An empty path (or ".") is the DataContext itself.
		/// </summary>
		public MvxPathSourceStep(string path)
			=> _names = string.IsNullOrWhiteSpace(path) || path.Trim() == "." ? new string[0] : path.Trim().Split('.');

		public override void SetDataContext(object dataContext)
		{
			_dataContext = dataContext;
			Listen();
		}

		public override object GetValue()
			=> Walk(_names.Length);

		public override void SetValue(object value)
		{
			var owner = Walk(_names.Length - 1);
			if (owner == null)
				return;
			var member = Member(owner, _names[_names.Length - 1]);
			if (Read(owner, member) is INotifyChange field)
				field.Value = MvxBinding.Coerce(value, field.ValueType);
			else if (member is PropertyInfo property)
				property.SetValue(owner, MvxBinding.Coerce(value, property.PropertyType));
			else
				((FieldInfo)member).SetValue(owner, MvxBinding.Coerce(value, ((FieldInfo)member).FieldType));
		}

		/// <summary>
		/// Listens to each level of the path as it is now; any change listens anew.
		/// </summary>
		private void Listen()
		{
			_unsubscribe.ForEach(unsubscribe => unsubscribe());
			_unsubscribe.Clear();
			var current = _dataContext;
			for (var i = 0; current != null; i++)
			{
				if (current is INotifyChange field)
				{
					EventHandler changed = (sender, e) => OnChanged();
					field.Changed += changed;
					_unsubscribe.Add(() => field.Changed -= changed);
					current = field.Value;
				}
				if (i == _names.Length || current == null)
					return;
				if (current is INotifyPropertyChanged notifying)
				{
					var name = _names[i];
					PropertyChangedEventHandler propertyChanged = (sender, e) =>
					{
						if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
							OnChanged();
					};
					notifying.PropertyChanged += propertyChanged;
					_unsubscribe.Add(() => notifying.PropertyChanged -= propertyChanged);
				}
				current = Read(current, Member(current, _names[i]));
			}
		}

		private void OnChanged()
		{
			Listen();
			RaiseChanged();
		}

		private object Walk(int count)
		{
			var current = Unwrap(_dataContext);
			for (var i = 0; i < count && current != null; i++)
				current = Unwrap(Read(current, Member(current, _names[i])));
			return current;
		}

		private static object Unwrap(object value)
			=> value is INotifyChange field ? field.Value : value;

		private static MemberInfo Member(object owner, string name)
			=> MvxBinding.Member(owner.GetType(), name);

		private static object Read(object owner, MemberInfo member)
			=> member is PropertyInfo property ? property.GetValue(owner) : ((FieldInfo)member).GetValue(owner);
	}

	internal sealed class MvxLiteralSourceStep : MvxSourceStep
	{
		private readonly object _value;

		public MvxLiteralSourceStep(object value)
			=> _value = value;

		public override void SetDataContext(object dataContext)
		{
		}

		public override object GetValue()
			=> _value;
	}

	/// <summary>
	/// Converts the value of one step, with the value of another (or none) as the parameter.
	/// </summary>
	internal sealed class MvxConverterSourceStep : MvxSourceStep
	{
		private readonly IMvxValueConverter _converter;
		private readonly MvxSourceStep _value;
		private readonly MvxSourceStep _parameter;

		public MvxConverterSourceStep(IMvxValueConverter converter, MvxSourceStep value, MvxSourceStep parameter)
		{
			_converter = converter;
			_value = value;
			_parameter = parameter;
			value.Changed += RaiseChanged;
			if (parameter != null)
				parameter.Changed += RaiseChanged;
		}

		public override void SetDataContext(object dataContext)
		{
			_value.SetDataContext(dataContext);
			_parameter?.SetDataContext(dataContext);
		}

		public override object GetValue()
		{
			var value = _value.GetValue();
			return value == Unset ? Unset : _converter.Convert(value, typeof(object), _parameter?.GetValue(), CultureInfo.CurrentUICulture);
		}

		public override void SetValue(object value)
			=> _value.SetValue(_converter.ConvertBack(value, typeof(object), _parameter?.GetValue(), CultureInfo.CurrentUICulture));
	}

	internal sealed class MvxCombinerSourceStep : MvxSourceStep
	{
		private readonly IMvxValueCombiner _combiner;
		private readonly List<MvxSourceStep> _steps;

		public MvxCombinerSourceStep(IMvxValueCombiner combiner, List<MvxSourceStep> steps)
		{
			_combiner = combiner;
			_steps = steps;
			steps.ForEach(step => step.Changed += RaiseChanged);
		}

		public override void SetDataContext(object dataContext)
			=> _steps.ForEach(step => step.SetDataContext(dataContext));

		public override object GetValue()
			=> _combiner.TryGetValue(_steps, out var value) ? value : Unset;
	}
}

namespace MvvmCross.Binding.BindingContext
{
	using MvvmCross.Binding.Bindings;

	public interface IMvxBindingContextOwner
	{
		IMvxBindingContext BindingContext { get; set; }
	}

	public interface IMvxBindingContext
	{
		/// <summary>
		/// Setting it rebinds every binding of the context to the new source.
		/// </summary>
		object DataContext { get; set; }

		void RegisterBinding(IMvxUpdateableBinding binding);

		void ClearAllBindings();
	}

	public class MvxBindingContext : IMvxBindingContext
	{
		private readonly List<IMvxUpdateableBinding> _bindings = new List<IMvxUpdateableBinding>();
		private object _dataContext;

		public object DataContext
		{
			get => _dataContext;
			set
			{
				if (ReferenceEquals(_dataContext, value))
					return;
				_dataContext = value;
				foreach (var binding in _bindings.ToList())
					binding.DataContext = value;
			}
		}

		public void RegisterBinding(IMvxUpdateableBinding binding)
		{
			_bindings.Add(binding);
			binding.DataContext = _dataContext;
		}

		public void ClearAllBindings()
		{
			var bindings = _bindings.ToList();
			_bindings.Clear();
			bindings.ForEach(binding => binding.Dispose());
		}
	}
}
