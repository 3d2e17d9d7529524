using System;

namespace Prinonor.Common.Extensions
{
	public static class ComparableExtensions
	{
		/// <summary>
		/// Clamps the value to the range from <paramref name="min"/> to <paramref name="max"/>.
		/// </summary>
		public static double InRange(this double value, double min, double max) => Math.Min(Math.Max(value, min), max);
	}
}
