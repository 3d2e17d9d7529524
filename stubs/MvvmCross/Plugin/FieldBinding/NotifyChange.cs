// Stand-in for MvvmCross's FieldBinding plugin (not available from any registry here): bindable
// fields. Changed is raised (on the main thread) when Value is set to a different value.
using System;
using System.Collections.Generic;
using MvvmCross.Base;

namespace MvvmCross.Plugin.FieldBinding
{
	public interface INotifyChange
	{
		event EventHandler Changed;

		object Value { get; set; }

		Type ValueType { get; }

		void RaiseChanged();
	}

	public interface INotifyChange<T> : INotifyChange
	{
		new T Value { get; set; }
	}

	public interface INC<T> : INotifyChange<T>
	{
	}

	public class NotifyChange<T> : MvxMainThreadDispatchingObject, INotifyChange<T>
	{
		private T _value;

		public NotifyChange()
		{
		}

		public NotifyChange(T value)
		{
			_value = value;
		}

		public event EventHandler Changed;

		public Type ValueType => typeof(T);

		public T Value
		{
			get => _value;
			set
			{
				if (EqualityComparer<T>.Default.Equals(_value, value))
					return;
				_value = value;
				RaiseChanged();
			}
		}

		object INotifyChange.Value
		{
			get => Value;
			set => Value = (T)value;
		}

		public void RaiseChanged()
			=> InvokeOnMainThread(() => Changed?.Invoke(this, EventArgs.Empty));
	}

	public class NC<T> : NotifyChange<T>, INC<T>
	{
		public NC()
		{
		}

		public NC(T value)
			: base(value)
		{
		}
	}
}

namespace MvvmCross.Plugin.FieldBinding.Helper
{
	/// <summary>
	/// Holds the namespace, which the callers import.
	/// </summary>
	internal static class NamespaceHolder
	{
	}
}
