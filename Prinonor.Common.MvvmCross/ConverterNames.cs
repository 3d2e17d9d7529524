namespace Prinonor.Common.MvvmCross
{
	/// <summary>
	/// Names under which the setup registers the common converters, as bindings refer to them.
	/// </summary>
	public static class ConverterNames
	{
		public const string Visibility = "Visibility";

		public const string BooleanInverter = "BooleanInverter";
	}
}
