/*
 * One static dictionary holds string-to-int values for the whole process. Put inserts or
 * overwrites. Callers should check Has before calling Get, because the dictionary indexer throws
 * KeyNotFoundException on a missing key.
 */
using System.Collections.Generic;

namespace AlsaNix.Core.Models
{
	internal static class SimpleInMemoryStorage
	{
		private static readonly Dictionary<string, int> Dict = new Dictionary<string, int>();

		public static void Put(string key, int value)
		{
			if (Dict.ContainsKey(key))
				Dict[key] = value;
			else
				Dict.Add(key, value);
		}

		public static bool Has(string key)
		{
			return Dict.ContainsKey(key);
		}

		public static int Get(string key)
		{
			return Dict[key];
		}
	}
}
