using System;
using MvvmCross.Converters;
using System.Globalization;

namespace AlsaNix.Core.Converter
{
	
	/// <inheritdoc />
	/// <summary>
	/// Converter that converts a Nullable of type <see cref="T:System.DateTime" /> into a <see cref="T:System.String" /> using a format which can be passed as parameter.
	/// </summary>
	public class NullableDateTimeToStringConverter : MvxValueConverter<DateTime?, string>
	{
		public const string Name = "NullableDateTimeToString";

		/// <inheritdoc />
		protected override string Convert(DateTime? value, Type targetType, object parameter, CultureInfo culture)
		{
			// A null date binds as null rather than an empty string.
			if (value == null)
			{
				return null;
			}

			// Shares the parameter handling of DateTimeToStringConverter, including its named
			// formats.
			return DateTimeToStringConverter.ParseTime(value.Value, parameter);
		}
	}
}
