/*
 * Shows a double as a percentage with the "P" format, so 0.25 displays as 25 percent; the culture
 * argument is not used.
 */
using System;
using MvvmCross.Converters;
using System.Globalization;

namespace AlsaNix.Core.Converter
{

    public class PercentageToDisplayValueConverter : MvxValueConverter<double, string>
    {
        protected override string Convert(double value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.ToString("P");
        }
    }
}
