// Stand-in for MvvmCross (not available from any registry here): value converters and the named
// registry that bindings look them up in.
using System;
using System.Globalization;

namespace MvvmCross.Converters
{
	public interface IMvxValueConverter
	{
		object Convert(object value, Type targetType, object parameter, CultureInfo culture);

		object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
	}

	public abstract class MvxValueConverter<TFrom, TTo> : IMvxValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			=> Convert(value == null ? default : (TFrom)value, targetType, parameter, culture);

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			=> ConvertBack(value == null ? default : (TTo)value, targetType, parameter, culture);

		protected virtual TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture)
			=> throw new NotSupportedException($"{GetType().Name} does not convert");

		protected virtual TFrom ConvertBack(TTo value, Type targetType, object parameter, CultureInfo culture)
			=> throw new NotSupportedException($"{GetType().Name} does not convert back");
	}

	public interface IMvxValueConverterRegistry
	{
		void AddOrOverwrite(string name, IMvxValueConverter converter);

		IMvxValueConverter Find(string name);
	}

	public class MvxValueConverterRegistry : MvxNamedInstanceRegistry<IMvxValueConverter>, IMvxValueConverterRegistry
	{
	}
}
