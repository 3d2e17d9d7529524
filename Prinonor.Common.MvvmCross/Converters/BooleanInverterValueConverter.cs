/*
 * Binding converter whose whole work is in Convert, which flips a bool on its way from view model
 * to view.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;

namespace Prinonor.Common.MvvmCross.Converters
{
	/// <summary>
	/// Negates a bound bool.
	/// </summary>
	public class BooleanInverterValueConverter : MvxValueConverter<bool, bool>
	{
		/// <summary>
		/// Example: a view-model value of true reaches the view as false, and false arrives as
		/// true.
		/// </summary>
		protected override bool Convert(bool value, Type targetType, object parameter, CultureInfo culture)
			=> !value;
	}
}
