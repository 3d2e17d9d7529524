/*
 * Generic, cancellable asynchronous conversion from an input to an output; the input type is
 * contravariant.
 */
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;

namespace AlsaNix.Core.Preparer
{
	public interface IPreparer<in IN, OUT>
	{
		Task<OUT> Prepare(IN toPrepare, CancellationToken ct = default(CancellationToken));
	}
}
