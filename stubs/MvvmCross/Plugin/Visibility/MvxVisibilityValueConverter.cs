// Stand-in for MvvmCross's Visibility plugin (not available from any registry here): bool to a
// platform-neutral MvxVisibility, which the platform's binding maps to its own view states.
using System;
using System.Globalization;
using MvvmCross.Converters;
using MvvmCross.UI;

namespace MvvmCross.Plugin.Visibility
{
	public class MvxVisibilityValueConverter : MvxValueConverter<bool, MvxVisibility>
	{
		protected override MvxVisibility Convert(bool value, Type targetType, object parameter, CultureInfo culture)
			=> value ? MvxVisibility.Visible : MvxVisibility.Collapsed;
	}
}

namespace MvvmCross.UI
{
	public enum MvxVisibility
	{
		Visible,
		Collapsed
	}
}
