/*
 * Returns the preparer that suits a given parameter.
 */
namespace AlsaNix.Core.Preparer
{
	public interface IPreparerFactory<in FIN, TPreparer>
	{
		TPreparer Get(FIN parameter);
	}
}
