/*
 * List that carries a Key, so it can stand in wherever LINQ expects an IGrouping.
 */
using System.Collections.Generic;
using System.Linq;

namespace AlsaNix.Core.Models
{
	public class Grouping<TKey, T> : List<T>, IGrouping<TKey, T>
	{
		public TKey Key { get; set; }
	}
}
