// Stand-in for MvvmCross (not available from any registry here): the saved-state bundle.
using System.Collections.Generic;

namespace MvvmCross.ViewModels
{
	public interface IMvxBundle
	{
		IDictionary<string, string> Data { get; }
	}
}
