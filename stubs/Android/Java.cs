// Stand-in for the Android host (there is no Android here): Java.Lang's object model on top of .NET
// reflection, the attributes of Android.Runtime, and the exception of Java.Net that a device without
// network gives. There is no JNI; Java handles are ignored.
using System;
using System.Reflection;

namespace Android.Runtime
{
	public enum JniHandleOwnership
	{
		DoNotTransfer = 0
	}

	/// <summary>
	/// The Java name of a class. Layout files may name a view by it (e.g. &lt;TallevioEditText&gt;).
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute(string name) => Name = name;

		public string Name { get; }
	}
}

namespace Java.Lang
{
	public class Object : IDisposable
	{
		public Object()
		{
		}

		protected Object(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
		{
		}

		public Class Class => new Class(GetType());

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
		}
	}

	/// <summary>
	/// A class, as Java reflection sees it: the .NET type, its base type and its declared fields.
	/// </summary>
	public sealed class Class : Object
	{
		private readonly Type _type;

		internal Class(Type type) => _type = type;

		public Class Superclass => _type.BaseType == null ? null : new Class(_type.BaseType);

		public Reflect.Field GetDeclaredField(string name)
		{
			var field = _type.GetField(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
			return field == null ? throw new NoSuchFieldException(name) : new Reflect.Field(field);
		}
	}

	public class Throwable : System.Exception
	{
		public Throwable(string message) : base(message)
		{
		}
	}

	public class NoSuchFieldException : Throwable
	{
		public NoSuchFieldException(string message) : base(message)
		{
		}
	}

	public class IllegalArgumentException : Throwable
	{
		public IllegalArgumentException(string message) : base(message)
		{
		}
	}

	public class IllegalAccessException : Throwable
	{
		public IllegalAccessException(string message) : base(message)
		{
		}
	}
}

namespace Java.Lang.Reflect
{
	public sealed class Field : Java.Lang.Object
	{
		private readonly FieldInfo _field;

		internal Field(FieldInfo field) => _field = field;

		/// <summary>
		/// A non-public field can be read only after this is set.
		/// </summary>
		public bool Accessible { get; set; }

		public Java.Lang.Object Get(Java.Lang.Object obj)
		{
			if (!Accessible && !_field.IsPublic)
				throw new Java.Lang.IllegalAccessException(_field.Name);
			if (!_field.IsStatic && !_field.DeclaringType.IsInstanceOfType(obj))
				throw new Java.Lang.IllegalArgumentException(_field.Name);
			var value = _field.GetValue(obj);
			return value == null || value is Java.Lang.Object ? (Java.Lang.Object)value : throw new Java.Lang.IllegalArgumentException(_field.Name);
		}
	}
}

namespace Java.Net
{
	/// <summary>
	/// What the platform's HTTP stack throws when the device has no network (no host can be resolved).
	/// </summary>
	public class UnknownHostException : Java.Lang.Throwable
	{
		public UnknownHostException(string message) : base(message)
		{
		}
	}
}
