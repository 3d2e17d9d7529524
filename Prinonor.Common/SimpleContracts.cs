using System;

namespace Prinonor.Common
{
	/// <summary>
	/// Light-weight preconditions. The null checks are also extension methods, so they can be
	/// chained on the value they check.
	/// </summary>
	public static class SimpleContracts
	{
		/// <summary>
		/// Throws an <see cref="ArgumentException"/> with the given message when the condition is false.
		/// </summary>
		public static void Requires(bool condition, string message)
		{
			if (!condition)
				throw new ArgumentException(message);
		}

		/// <summary>
		/// Throws a <typeparamref name="TException"/> created with the given message when the condition is false.
		/// </summary>
		public static void Requires<TException>(bool condition, string message) where TException : Exception
		{
			if (!condition)
				throw (TException)Activator.CreateInstance(typeof(TException), message);
		}

		/// <summary>
		/// Throws an <see cref="ArgumentNullException"/> naming <paramref name="name"/> when the value is null.
		/// </summary>
		public static void RequiresNotNull<T>(this T value, string name = null)
		{
			if (value == null)
				throw new ArgumentNullException(name);
		}

		/// <summary>
		/// Returns the value, or throws an <see cref="ArgumentNullException"/> naming <paramref name="name"/> when it is null.
		/// </summary>
		public static T NotNull<T>(this T value, string name = null)
		{
			RequiresNotNull(value, name);
			return value;
		}
	}
}
