// Stand-in for MvvmCross's binding (not available from any registry here): value combiners, which
// make one bound value out of several source paths, and their named registry.
using System;
using System.Collections.Generic;
using MvvmCross.Binding.Bindings.SourceSteps;
using MvvmCross.Converters;

namespace MvvmCross.Binding.Combiners
{
	public interface IMvxValueCombiner
	{
		Type SourceType(IEnumerable<IMvxSourceStep> steps);

		/// <summary>
		/// False when no value can be given, and the target is left unchanged.
		/// </summary>
		bool TryGetValue(IEnumerable<IMvxSourceStep> steps, out object value);
	}

	public abstract class MvxValueCombiner : IMvxValueCombiner
	{
		public virtual Type SourceType(IEnumerable<IMvxSourceStep> steps)
			=> typeof(object);

		public virtual bool TryGetValue(IEnumerable<IMvxSourceStep> steps, out object value)
		{
			value = null;
			return false;
		}
	}

	public interface IMvxValueCombinerRegistry
	{
		void AddOrOverwrite(string name, IMvxValueCombiner combiner);

		IMvxValueCombiner Find(string name);
	}

	public class MvxValueCombinerRegistry : MvxNamedInstanceRegistry<IMvxValueCombiner>, IMvxValueCombinerRegistry
	{
	}
}
