namespace Prinonor.Common.IO
{
	/// <summary>
	/// Path helpers usable from every platform.
	/// </summary>
	public static class Path
	{
		/// <summary>
		/// Joins two path parts with the platform's separator.
		/// </summary>
		public static string Combine(string path1, string path2) => System.IO.Path.Combine(path1, path2);
	}
}
