/*
 * Holds a backend's numeric id and URL, and ToString prints both as labelled name=value pairs.
 */
using Prinonor.Common.Mono;

namespace AlsaNix.Core.Models.Network
{
	[Preserve(AllMembers = true)]
	public class BackendData
	{
		public int Id { get; set; }
		public string Url { get; set; }

		public override string ToString()
		{
			return string.Format("BackendData[{0}={1}, {2}={3}]", "Id", Id, "Url", Url);
		}
	}
}
