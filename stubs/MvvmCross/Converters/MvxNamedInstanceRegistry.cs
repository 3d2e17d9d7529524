// Stand-in for MvvmCross (not available from any registry here): name to instance lookup shared by
// the converter and combiner registries.
using System.Collections.Generic;

namespace MvvmCross.Converters
{
	public abstract class MvxNamedInstanceRegistry<T> where T : class
	{
		private readonly Dictionary<string, T> _instances = new Dictionary<string, T>();

		public void AddOrOverwrite(string name, T instance)
		{
			lock (_instances)
				_instances[name] = instance;
		}

		/// <summary>
		/// Null when nothing is registered under the name.
		/// </summary>
		public T Find(string name)
		{
			lock (_instances)
				return _instances.TryGetValue(name, out var instance) ? instance : null;
		}
	}
}
