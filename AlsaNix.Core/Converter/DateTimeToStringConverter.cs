using System;
using MvvmCross.Converters;
using System.Globalization;

namespace AlsaNix.Core.Converter
{
	
	/// <inheritdoc />
	/// <summary>
	/// Converter that converts a <see cref="T:System.DateTime" /> into a <see cref="T:System.String" /> using a format which can be passed as parameter.
	/// </summary>
	public class DateTimeToStringConverter : MvxValueConverter<DateTime, string>
	{
		public const string Name = "DateTimeToString";

		/// <inheritdoc />
		protected override string Convert(DateTime value, Type targetType, object parameter, CultureInfo culture)
		{
			return ParseTime(value, parameter);
		}

		internal static string ParseTime(DateTime value, object parameter)
		{
			// A missing or non-string parameter falls back to the current culture's default
			// DateTime format.
			if (!(parameter is string format))
			{
				return value.ToString();
			}

			// Named formats use a two-digit day but a single-digit month, e.g. 5 March 2024
			// becomes "05.3.2024".
			if (format == "TALLEVIO_Date")
			{
				return value.ToString(Constants.TallevioDateFormat);
			}

			if (format == "TALLEVIO_DateTime")
			{
				return value.ToString(Constants.TallevioDateTimeFormat);
			}

			// Any other string is passed straight to DateTime.ToString, so an invalid format
			// throws FormatException.
			return value.ToString(format);
		}
	}
}
