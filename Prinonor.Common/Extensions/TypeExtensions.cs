using System;
using System.Reflection;

namespace Prinonor.Common.Extensions
{
	public static class TypeExtensions
	{
		/// <summary>
		/// Returns the attribute of the given type placed on the type, or null when there is none.
		/// </summary>
		public static TAttribute FindAtrribute<TAttribute>(this Type type) where TAttribute : Attribute =>
			type.GetTypeInfo().GetCustomAttribute<TAttribute>();
	}
}
