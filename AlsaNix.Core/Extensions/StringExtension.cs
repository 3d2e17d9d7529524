using System.Text.RegularExpressions;

namespace AlsaNix.Core.Extensions
{
    internal static class StringExtension
    {
        /// <summary>
        /// Replaces every run of whitespace characters in the given string with a single space.
        /// </summary>
        /// <param name="value">The value in which runs of whitespace are collapsed.</param>
        /// <returns>The value with each run of whitespace replaced by a single space.</returns>
        public static string RemoveVariableSpacesInTheMiddle(this string value)
        { 
            // Leading and trailing runs also become a single space; a null value throws.
            return Regex.Replace(value, "\\s+", " ");
        }
    }
}
