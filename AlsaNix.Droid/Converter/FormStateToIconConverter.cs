/*
 * Binding converter that turns a questionnaire form state into a drawable resource id for a status
 * icon, giving 0 when no icon applies.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;
using AlsaNix.Core.Services.Questionnaire;

namespace AlsaNix.Droid.Converter
{
    public class FormStateToIconConverter : MvxValueConverter<FormState, int>
    {
        public const string Name = "FormStateToIcon";

        protected override int Convert(FormState value, Type targetType, object parameter, CultureInfo culture)
        {
            // Finished and Locked share one icon; Pending and unknown states give 0.
            return value switch
            {
                FormState.Pending => 0,
                FormState.Finished => Resource.Drawable.ic_cloud_done,
                FormState.Locked => Resource.Drawable.ic_cloud_done,
                _ => 0
            };
        }
    }
}
