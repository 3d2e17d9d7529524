using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SQLite;

namespace Prinonor.Common.Sqlite.Utils
{
	/// <summary>
	/// Scans only the assembly's exported (public) types. A mapped class that is not public is
	/// never returned, so its table will not be found by this discovery.
	/// </summary>
	public static class ModelsDiscovery
	{
		/// <summary>
		/// Returns a list of all models in the given assembly that are having a
		/// <see cref="TableAttribute"/> as the type based database tables
		/// </summary>
		/// <param name="referenceAssembly">Lookup assembly</param>
		/// <returns>List of <see cref="Type"/>s</returns>
		public static IEnumerable<Type> Discover(Assembly referenceAssembly) =>
			referenceAssembly.ExportedTypes.Where(HasTableAttribute);

		/// <summary>
		/// Checks if the given <see cref="Type"/> is having a <see cref="TableAttribute"/>
		/// which would mean it is an SQLite based database table
		/// </summary>
		/// <param name="type">Type to check</param>
		/// <returns><c>true</c> of the given type has a <see cref="TableAttribute"/></returns>
		public static bool HasTableAttribute(Type type) => type.GetTypeInfo().GetCustomAttribute<TableAttribute>() != null;
	}
}
