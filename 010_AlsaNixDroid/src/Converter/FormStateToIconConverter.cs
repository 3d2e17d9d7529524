using System;
using System.Globalization;
using MvvmCross.Converters;
using AlsaNix.Core.Services.Questionnaire;

namespace AlsaNix.Droid.Converter
{
    /// <summary>
    /// Maps a form state to a drawable id; 0 means no icon.
    /// </summary>
    public class FormStateToIconConverter : MvxValueConverter<FormState, int>
    {
        public const string Name = "FormStateToIcon";

        protected override int Convert(FormState value, Type targetType, object parameter, CultureInfo culture)
        {
            // Finished and Uploaded share one icon; NotStarted and unknown states give 0.
            return value switch
            {
                FormState.NotStarted => 0,
                FormState.Finished => Resource.Drawable.ic_cloud_done,
                FormState.Deleted => Resource.Drawable.ic_broken_image,
                FormState.Uploaded => Resource.Drawable.ic_cloud_done,
                _ => 0
            };
        }
    }
}
