// Stand-in for MvvmCross's binding (not available from any registry here): one source path of a
// binding, whose current value a combiner reads. The binding engine implements it.
namespace MvvmCross.Binding.Bindings.SourceSteps
{
	public interface IMvxSourceStep
	{
		object GetValue();
	}
}
