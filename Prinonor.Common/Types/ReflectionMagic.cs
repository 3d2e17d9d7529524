using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Prinonor.Common.Types
{
	public static class ReflectionMagic
	{
		/// <summary>
		/// Returns the types defined in the assemblies that carry <typeparamref name="TAttribute"/>
		/// and pass the predicate.
		/// </summary>
		/// <param name="assemblies">Assemblies to scan</param>
		/// <param name="inherit">Whether the attribute may also be inherited from a base type</param>
		/// <param name="predicate">Further filter on the types carrying the attribute</param>
		public static IEnumerable<Type> GetTypesWith<TAttribute>(IEnumerable<Assembly> assemblies, bool inherit, Func<TypeInfo, bool> predicate) where TAttribute : Attribute =>
			assemblies.SelectMany(assembly => assembly.DefinedTypes)
				.Where(type => type.IsDefined(typeof(TAttribute), inherit) && predicate(type))
				.Select(type => type.AsType());
	}
}
