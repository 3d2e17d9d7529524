/*
 * Value converter, bound by the name LogSeverityToString, that shows a Severity as its enum member
 * name and ignores the parameter and culture.
 */
using System;
using System.Globalization;
using Prinonor.Common.Debugging;
using MvvmCross.Converters;

namespace AlsaNix.Core.Converter
{
	public class LogSeverityToStringConverter : MvxValueConverter<Severity, string>
	{
		public const string Name = "LogSeverityToString";

		protected override string Convert(Severity value, Type targetType, object parameter, CultureInfo culture)
		{
			return value.ToString();
		}
	}
}
