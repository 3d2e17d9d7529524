using System;
using MvvmCross.Converters;
using System.Globalization;

namespace AlsaNix.Core.Converter
{

    public class PercentageToIntValueConverter : MvxValueConverter<double, int>
    {
        protected override int Convert(double value, Type targetType, object parameter, CultureInfo culture)
        {
            // A fraction from 0 to 1 becomes a whole percent from 0 to 100, so 0.25 gives 25.
            return (int) (value * 100);
        }
    }
}
