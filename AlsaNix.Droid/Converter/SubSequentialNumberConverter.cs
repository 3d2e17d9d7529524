/*
 * Binding converter that turns a zero-based sub-item index into a letter label: 0 gives "a." and 2
 * gives "c.".
 */
using System;
using System.Globalization;
using MvvmCross.Converters;

namespace AlsaNix.Droid.Converter
{
    public class SubSequentialNumberConverter : MvxValueConverter<int, string>
    {
        public const string Name = "SubSequentialNumber";

        protected override string Convert(int value, Type targetType, object parameter, CultureInfo culture)
        {
            return $"{(char)('a' + value)}.";
        }
    }
}
